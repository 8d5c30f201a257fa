using System.Collections.Generic;
using WLTDAL;

namespace WLTServer.Core.Helper
{
    public static class PathHelper
    {
        /// <summary>
        /// 把加密的数据库连接写入站点的Web.config
        /// </summary>
        public static bool ModifyWebConfigAboutDataBaseConfig(InstallData installData, string physicalPath, string connection, string serVer)
        {
            // False when physicalPath is not an existing folder. XML and file errors are thrown,
            // not returned.
            return installData.WriteWebConfig(physicalPath, connection, serVer);
        }
    }

    public static class NodeSelectHelper
    {
        /// <summary>
        /// 键、值、键、值…… 拼成 键=值;键=值
        /// </summary>
        public static string SetComplex(string[] values)
        {
            List<string> pairs = new List<string>();
            // The i + 1 bound drops a trailing key that has no value. For example, {"a","1","b"}
            // gives "a=1", and an empty array gives "".
            for (int i = 0; i + 1 < values.Length; i += 2)
            {
                pairs.Add(values[i] + "=" + values[i + 1]);
            }
            return string.Join(";", pairs);
        }
    }
}
