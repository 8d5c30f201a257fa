// 替身：MahApps.Metro 的 MetroWindow（NuGet 上没有可用的包）。
// 只有项目调用的成员：一个普通的 WPF 窗口，没有 Metro 外观。
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
