// Stand-in for the maker's Routines20.SystemEx.RegistryEx (copy or move a registry key tree).
using Microsoft.Win32;

namespace Routines20.SystemEx
{
    public static class RegistryEx
    {
        /// <summary>
        /// Copies srcParent\srcName to dstParent\dstName, then deletes the source. Does nothing
        /// when the source is absent.
        /// </summary>
        public static void MoveKey(RegistryKey srcParent, string srcName, RegistryKey dstParent, string dstName)
        {
            if (CopyKeyTree(srcParent, srcName, dstParent, dstName))
                srcParent.DeleteSubKeyTree(srcName);
        }

        /// <summary>
        /// Copies srcParent\srcName with all values and subkeys to dstParent\dstName. Does nothing
        /// when the source is absent.
        /// </summary>
        public static void CopyKey(RegistryKey srcParent, string srcName, RegistryKey dstParent, string dstName)
        {
            CopyKeyTree(srcParent, srcName, dstParent, dstName);
        }

        private static bool CopyKeyTree(RegistryKey srcParent, string srcName, RegistryKey dstParent, string dstName)
        {
            if (srcParent == null)
                return false;
            using (RegistryKey source = srcParent.OpenSubKey(srcName))
            {
                if (source == null)
                    return false;
                using (RegistryKey destination = dstParent.CreateSubKey(dstName))
                    Copy(source, destination);
            }
            return true;
        }

        private static void Copy(RegistryKey source, RegistryKey destination)
        {
            foreach (string name in source.GetValueNames())
                destination.SetValue(name, source.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), source.GetValueKind(name));
            foreach (string name in source.GetSubKeyNames())
                using (RegistryKey sourceChild = source.OpenSubKey(name))
                using (RegistryKey destinationChild = destination.CreateSubKey(name))
                    Copy(sourceChild, destinationChild);
        }
    }
}
