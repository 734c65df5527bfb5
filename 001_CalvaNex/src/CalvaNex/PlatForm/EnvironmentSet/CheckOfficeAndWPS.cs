using System;
using System.Linq;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using Microsoft.Win32;

namespace CalvaNex.PlatForm.EnvironmentSet
{
    /// <summary>
    /// 检测本机安装的Office（PowerPoint）版本和WPS，记在 CacheOfficeOrWpsVersion
    /// </summary>
    public static class CheckOfficeAndWPS
    {
        public static void CheckSofTware()
        {
            CacheOfficeOrWpsVersion.IntOfficeVersion = GetOfficeVersion(OfficeComponents.PowerPoint);
            CacheOfficeOrWpsVersion.IsInstallWPS = IsInstallWPS();
            LoggerUtil.GetInstance().InfoFormat("Office版本:{0} WPS:{1}", CacheOfficeOrWpsVersion.IntOfficeVersion, CacheOfficeOrWpsVersion.IsInstallWPS);
        }

        /// <summary>
        /// 组件所属Office的主版本号（如 16），未安装为 0。先读 HKCR\PowerPoint.Application\CurVer
        /// （如 "PowerPoint.Application.16"），再从新到旧找
        /// HKLM\SOFTWARE[\WOW6432Node]\Microsoft\Office\16.0\PowerPoint\InstallRoot 的 Path。
        /// </summary>
        public static int GetOfficeVersion(OfficeComponents component)
        {
            string curVer = ReadValue(Registry.ClassesRoot, component + @".Application\CurVer", string.Empty);
            int version;
            if (!string.IsNullOrEmpty(curVer) && int.TryParse(curVer.Substring(curVer.LastIndexOf('.') + 1), out version) && version > 0)
            {
                return version;
            }
            foreach (OfficeVersion officeVersion in Enum.GetValues(typeof(OfficeVersion)).Cast<OfficeVersion>().OrderByDescending(p => (int)p))
            {
                foreach (string root in new[] { @"SOFTWARE\Microsoft\Office\", @"SOFTWARE\WOW6432Node\Microsoft\Office\" })
                {
                    string path = ReadValue(Registry.LocalMachine, root + (int)officeVersion + @".0\" + component + @"\InstallRoot", "Path");
                    if (!string.IsNullOrEmpty(path))
                    {
                        return (int)officeVersion;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// WPS在 HKCU 或 HKLM 的 Software\Kingsoft\Office 下登记，其演示组件登记 HKCR\KWPP.Application
        /// </summary>
        public static bool IsInstallWPS()
        {
            return KeyExists(Registry.CurrentUser, @"Software\Kingsoft\Office")
                || KeyExists(Registry.LocalMachine, @"SOFTWARE\Kingsoft\Office")
                || KeyExists(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Kingsoft\Office")
                || KeyExists(Registry.ClassesRoot, @"KWPP.Application");
        }

        private static string ReadValue(RegistryKey root, string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(keyPath))
                {
                    return key?.GetValue(valueName) as string;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("读取注册表出错:" + keyPath, ex);
                return null;
            }
        }

        private static bool KeyExists(RegistryKey root, string keyPath)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(keyPath))
                {
                    return key != null;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("读取注册表出错:" + keyPath, ex);
                return false;
            }
        }
    }
}
