using System;
using System.Collections;
using System.DirectoryServices;
using System.IO;

namespace WltIISManger
{
    public enum returnValue
    {
        真,
        假
    }

    /// <summary>
    /// IIS 管理（IIS://localhost/W3SVC）
    /// </summary>
    public static class IISManger
    {
        private const string W3SVC = "IIS://localhost/W3SVC";

        /// <summary>
        /// 所有网站的名称，没有IIS时为空
        /// </summary>
        public static ArrayList GetAllWebSite()
        {
            ArrayList list = new ArrayList();
            try
            {
                using (DirectoryEntry service = new DirectoryEntry(W3SVC))
                {
                    foreach (DirectoryEntry site in service.Children)
                    {
                        if (site.SchemaClassName == "IIsWebServer")
                        {
                            // A site with no ServerComment throws here, and the catch then returns
                            // only the names gathered so far.
                            list.Add(site.Properties["ServerComment"].Value.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 没有安装IIS
            }
            return list;
        }

        /// <summary>
        /// 在网站下创建虚拟目录（物理路径不存在时先创建）；已存在且指向别的物理路径时返回假，
        /// 指向同一路径时（修改而不改名）只重建物理路径
        /// </summary>
        public static returnValue TryCreate(string siteName, string virtualName, string physicalPath)
        {
            using (DirectoryEntry root = GetSiteRoot(siteName))
            {
                if (root == null)
                {
                    return returnValue.假;
                }
                DirectoryEntry old = Find(root, virtualName);
                // Paths compare ignoring case. A Path that is not a string reads as null and
                // counts as different.
                if (old != null && !string.Equals(old.Properties["Path"].Value as string, physicalPath, StringComparison.OrdinalIgnoreCase))
                {
                    return returnValue.假;
                }
                // Runs for a new entry and for an existing one with the same path; an existing
                // folder is left as is.
                Directory.CreateDirectory(physicalPath);
                if (old != null)
                {
                    return returnValue.真;
                }
                DirectoryEntry dir = root.Children.Add(virtualName, "IIsWebVirtualDir");
                dir.Properties["Path"][0] = physicalPath;
                dir.Properties["AccessRead"][0] = true;
                dir.Properties["AccessScript"][0] = true;
                dir.Properties["AppFriendlyName"][0] = virtualName;
                // The entry is committed before AppCreate so the application is made on a saved
                // directory; true asks for an in-process application.
                dir.CommitChanges();
                dir.Invoke("AppCreate", true);
                return returnValue.真;
            }
        }

        /// <summary>
        /// 设置虚拟目录的匿名访问用户
        /// </summary>
        public static returnValue CreateUserIIS(string userName, string virtualName)
        {
            // Only the first site holding the virtual directory is changed.
            foreach (string siteName in GetAllWebSite())
            {
                using (DirectoryEntry root = GetSiteRoot(siteName))
                {
                    // A site name that no longer resolves gives a null root and is skipped.
                    DirectoryEntry dir = root == null ? null : Find(root, virtualName);
                    if (dir != null)
                    {
                        dir.Properties["AnonymousUserName"][0] = userName;
                        dir.CommitChanges();
                        return returnValue.真;
                    }
                }
            }
            return returnValue.假;
        }

        private static DirectoryEntry GetSiteRoot(string siteName)
        {
            using (DirectoryEntry service = new DirectoryEntry(W3SVC))
            {
                foreach (DirectoryEntry site in service.Children)
                {
                    // Site names match exactly and case-sensitively, unlike Find; the first site
                    // with that name wins.
                    if (site.SchemaClassName == "IIsWebServer" && site.Properties["ServerComment"].Value.ToString() == siteName)
                    {
                        return site.Children.Find("Root", "IIsWebVirtualDir");
                    }
                }
            }
            return null;
        }

        private static DirectoryEntry Find(DirectoryEntry root, string virtualName)
        {
            foreach (DirectoryEntry child in root.Children)
            {
                // Ignores case, so "Shop" and "shop" are the same virtual directory.
                if (string.Equals(child.Name, virtualName, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return null;
        }
    }
}
