using System;
using Microsoft.Win32;

namespace ZalmeMex.Helpers
{
    /// <summary>
    /// Writes registry values only where they differ (OneWireController.InstallRegistryDriver, the WinCE platform's
    /// network settings), telling the caller whether something changed (a reload or reboot is then needed).
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Sets name to value (of kind) in key unless it already holds that value; sets changeWasMade when it wrote.
        /// </summary>
        public static void UpdateKeyIfNecessary(RegistryKey key, string name, object value, RegistryValueKind kind, ref bool changeWasMade)
        {
            var current = key.GetValue(name);
            var currentArray = current as string[];
            var valueArray = value as string[];
            bool same;
            if (currentArray != null && valueArray != null)
            {
                same = currentArray.Length == valueArray.Length;
                for (int i = 0; same && i < valueArray.Length; i++)
                {
                    same = currentArray[i] == valueArray[i];
                }
            }
            else
            {
                same = current != null && Convert.ToString(current) == Convert.ToString(value);
            }
            if (same)
                return;
            key.SetValue(name, value, kind);
            changeWasMade = true;
        }

        /// <summary>
        /// Same as UpdateKeyIfNecessary, on the key of subKeyPath under HKEY_LOCAL_MACHINE (made when missing).
        /// </summary>
        public static void UpdateRegisteryIfNecessary(string subKeyPath, string name, object value, RegistryValueKind kind, ref bool changeWasMade)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKeyPath.TrimStart('\\')))
            {
                UpdateKeyIfNecessary(key, name, value, kind, ref changeWasMade);
            }
        }

        /// <summary>
        /// Writes the changed registry to its store (the WinCE controller keeps it only when saved), logging why.
        /// </summary>
        public static void SaveRegistry(ZalmeMex.Features.Log.CircularLog logger, string reason)
        {
            try
            {
                Registry.LocalMachine.Flush();
                logger.Notice("Registry saved (" + reason + ")");
            }
            catch (Exception e)
            {
                logger.Exception(e);
            }
        }
    }
}
