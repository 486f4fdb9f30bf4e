/*
 * Detects whether the suites named in microsoftOfficeProgID and kingsoftOfficeProgID are
 * registered for COM automation, and which version each has, by reading class registrations
 * through both 32-bit and 64-bit registry views. All detection runs once in the static
 * constructor. IsProgIDCreatable probes each ProgID and records the second table's CLSIDs in
 * kingsoftOfficeClsID. KingsoftOfficePersonalToProfessional then uses those CLSIDs and
 * isKingsoftOfficeOld to copy per-user registrations into the machine hive, and the version
 * readers fill the version properties. Callers set SelectedOfficeArtisan, ask GetComponentProgID
 * for a ProgID, and can toggle per-user file validation for the detected MicrosoftOfficeVersion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CaldeDor.Prototype.Utility
{
    public static class OfficeArtisan
    {
        /// <summary>
        /// Maps a component name to its automation ProgID. GetComponentProgID indexes this with
        /// caller-supplied names, so an unknown name throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> microsoftOfficeProgID =
            new Dictionary<string, string>()
            {
                {"Word", "Word.Application"},
                {"Excel", "Excel.Application"},
                {"PowerPoint", "PowerPoint.Application"},
            };

        /// <summary>
        /// Keys ending in Old hold the older ProgIDs. GetComponentProgID and
        /// KingsoftOfficePersonalToProfessional build keys by appending "Old" to a component name,
        /// so the two key sets must stay parallel.
        /// </summary>
        private static readonly Dictionary<string, string> kingsoftOfficeProgID =
            new Dictionary<string, string>()
            {
                {"WordOld", "WPS.Application"},
                {"ExcelOld", "ET.Application"},
                {"PowerPointOld", "WPP.Application"},
                {"Word", "KWPS.Application"},
                {"Excel", "KET.Application"},
                {"PowerPoint", "KWPP.Application"},
            };

        /// <summary>
        /// True only when an older ProgID set was found and no newer set was found, in either hive;
        /// it selects the Old keys in later lookups.
        /// </summary>
        private static bool isKingsoftOfficeOld = false;

        /// <summary>
        /// Uses the same keys as kingsoftOfficeProgID. An empty value means no CLSID has been
        /// recorded for that ProgID, and KingsoftOfficePersonalToProfessional skips such entries.
        /// </summary>
        private static Dictionary<string, string> kingsoftOfficeClsID =
            new Dictionary<string, string>()
            {
                {"WordOld", ""},
                {"ExcelOld", ""},
                {"PowerPointOld", ""},
                {"Word", ""},
                {"Excel", ""},
                {"PowerPoint", ""}
            };

        /// <summary>
        /// These base keys are opened once with explicit views, so every lookup can try the 32-bit
        /// view and then the 64-bit view, whatever the bitness of this process.
        /// </summary>
        private static readonly RegistryKey localMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        private static readonly RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private static readonly RegistryKey currentUser32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
        private static readonly RegistryKey currentUser64 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

        /// <summary>
        /// {0} takes the integer value of a MicrosoftOfficeVersion; a value of 16 would give
        /// Software\Microsoft\Office\16.0\Word\InstallRoot.
        /// </summary>
        private const string microsoftOfficeInstallKeyWord = @"Software\Microsoft\Office\{0}.0\Word\InstallRoot";
        private const string microsoftOfficeInstallKeyExcel = @"Software\Microsoft\Office\{0}.0\Excel\InstallRoot";
        private const string microsoftOfficeInstallKeyPowerPoint = @"Software\Microsoft\Office\{0}.0\PowerPoint\InstallRoot";
        /// <summary>
        /// Read from both hives by GetKingsoftOfficeVersion. Its InstallRoot value marks an
        /// installation, and its Version value supplies the major version.
        /// </summary>
        private const string kingsoftOfficeInstallKey = @"Software\Kingsoft\Office\6.0\Common";

        /// <summary>
        /// True only when the Word, Excel and PowerPoint ProgIDs all resolve under the machine
        /// hive.
        /// </summary>
        public static bool MicrosoftOfficeInstalled { get; private set; }

        public static bool KingsoftOfficeInstalled { get; private set; }

        /// <summary>
        /// Stays NotInstalled until GetMicrosoftOfficeVersion runs. The file validation methods
        /// format its integer value into the registry path.
        /// </summary>
        public static MicrosoftOfficeVersion MicrosoftOfficeVersion { get; private set; }

        public static KingsoftOfficeVersion KingsoftOfficeVersion { get; private set; }

        /// <summary>
        /// Starts as None, so GetComponentProgID returns an empty string until a caller picks a
        /// suite.
        /// </summary>
        public static SelectedOfficeArtisan SelectedOfficeArtisan { get; set; }

        /// <summary>
        /// Runs once, before the first use of any static member. The steps depend on their order:
        /// the CLSIDs recorded by the probes and the isKingsoftOfficeOld flag must both exist
        /// before KingsoftOfficePersonalToProfessional copies keys.
        /// </summary>
        static OfficeArtisan()
        {
            SelectedOfficeArtisan = SelectedOfficeArtisan.None;
            MicrosoftOfficeVersion = MicrosoftOfficeVersion.NotInstalled;
            KingsoftOfficeVersion = KingsoftOfficeVersion.NotInstalled;
            // All three components must resolve through the machine hive. The && operator stops at
            // the first failure, so the later components are not probed.
            MicrosoftOfficeInstalled = IsProgIDCreatable(microsoftOfficeProgID["Word"], "LocalMachine")
                                    && IsProgIDCreatable(microsoftOfficeProgID["Excel"], "LocalMachine")
                                    && IsProgIDCreatable(microsoftOfficeProgID["PowerPoint"], "LocalMachine");
            // Per-user probes run before the machine probes, so a CLSID found under LocalMachine
            // overwrites the one recorded here in kingsoftOfficeClsID.
            bool isKingsoftOfficePersonalOldInstalled = IsProgIDCreatable(kingsoftOfficeProgID["WordOld"], "CurrentUser")
                                                     && IsProgIDCreatable(kingsoftOfficeProgID["ExcelOld"], "CurrentUser")
                                                     && IsProgIDCreatable(kingsoftOfficeProgID["PowerPointOld"], "CurrentUser");
            bool isKingsoftOfficePersonalNewInstalled = IsProgIDCreatable(kingsoftOfficeProgID["Word"], "CurrentUser")
                                                     && IsProgIDCreatable(kingsoftOfficeProgID["Excel"], "CurrentUser")
                                                     && IsProgIDCreatable(kingsoftOfficeProgID["PowerPoint"], "CurrentUser");
            bool isKingsoftOfficeProfessionalOldInstalled = IsProgIDCreatable(kingsoftOfficeProgID["WordOld"], "LocalMachine")
                                                         && IsProgIDCreatable(kingsoftOfficeProgID["ExcelOld"], "LocalMachine")
                                                         && IsProgIDCreatable(kingsoftOfficeProgID["PowerPointOld"], "LocalMachine");
            bool isKingsoftOfficeProfessionalNewInstalled = IsProgIDCreatable(kingsoftOfficeProgID["Word"], "LocalMachine")
                                                         && IsProgIDCreatable(kingsoftOfficeProgID["Excel"], "LocalMachine")
                                                         && IsProgIDCreatable(kingsoftOfficeProgID["PowerPoint"], "LocalMachine");
            // Any of the four combinations of old or new ProgIDs in either hive counts as
            // installed; otherwise the property keeps its default of false.
            if (isKingsoftOfficePersonalOldInstalled || isKingsoftOfficePersonalNewInstalled || isKingsoftOfficeProfessionalOldInstalled || isKingsoftOfficeProfessionalNewInstalled)
            {
                KingsoftOfficeInstalled = true;
            }
            // Example: an old set found per user and a new set found machine-wide leave this
            // false, so the new ProgIDs are used.
            if ((isKingsoftOfficePersonalOldInstalled || isKingsoftOfficeProfessionalOldInstalled) && !(isKingsoftOfficePersonalNewInstalled || isKingsoftOfficeProfessionalNewInstalled))
            {
                isKingsoftOfficeOld = true;
            }
            else
            {
                isKingsoftOfficeOld = false;
            }
            // Copying happens when a ProgID set is registered per user but not machine-wide, for
            // either the old set or the new set.
            if ((isKingsoftOfficePersonalOldInstalled && !isKingsoftOfficeProfessionalOldInstalled) || (isKingsoftOfficePersonalNewInstalled && !isKingsoftOfficeProfessionalNewInstalled))
            {
                try
                {
                    KingsoftOfficePersonalToProfessional();
                }
                catch (UnauthorizedAccessException)
                {
                    // 普通用户无权写入HKEY_LOCAL_MACHINE，个人版的注册保持原样
                }
            }
            // Versions are read only for suites found above; a suite that was not found keeps
            // NotInstalled.
            if (MicrosoftOfficeInstalled)
            {
                GetMicrosoftOfficeVersion();
            }
            if (KingsoftOfficeInstalled)
            {
                GetKingsoftOfficeVersion();
            }
        }

        /// <summary>
        /// Reports whether a ProgID resolves through the registry to an existing executable: first
        /// the ProgID to a CLSID under Software\Classes, then the CLSID to its LocalServer32
        /// command line. The through argument must be "LocalMachine" or "CurrentUser"; any other
        /// text returns false.
        /// </summary>
        private static bool IsProgIDCreatable(string progID, string through)
        {
            RegistryKey registry32, registry64;
            if (through == "LocalMachine")
            {
                registry32 = localMachine32;
                registry64 = localMachine64;
            }
            else if (through == "CurrentUser")
            {
                registry32 = currentUser32;
                registry64 = currentUser64;
            }
            else
            {
                return false;
            }

            // The 64-bit view is tried only when the 32-bit key is absent. A 32-bit key without a
            // default value returns false without consulting the other view.
            using (RegistryKey progIDKey = registry32.OpenSubKey(@"Software\Classes\" + progID + @"\CLSID") ??
                                             registry64.OpenSubKey(@"Software\Classes\" + progID + @"\CLSID"))
            {
                if (progIDKey == null)
                {
                    return false;
                }
                string clsID = progIDKey.GetValue("") as string;
                if (clsID == null)
                {
                    return false;
                }
                // The CLSID is recorded as soon as it is read, before the server path is checked,
                // so an entry can be filled even when this method returns false. ProgIDs from
                // microsoftOfficeProgID match no case.
                switch (progID)
                {
                    case @"WPS.Application":
                        kingsoftOfficeClsID["WordOld"] = clsID;
                        break;
                    case @"ET.Application":
                        kingsoftOfficeClsID["ExcelOld"] = clsID;
                        break;
                    case @"WPP.Application":
                        kingsoftOfficeClsID["PowerPointOld"] = clsID;
                        break;
                    case @"KWPS.Application":
                        kingsoftOfficeClsID["Word"] = clsID;
                        break;
                    case @"KET.Application":
                        kingsoftOfficeClsID["Excel"] = clsID;
                        break;
                    case @"KWPP.Application":
                        kingsoftOfficeClsID["PowerPoint"] = clsID;
                        break;
                    default:
                        break;
                }
                using (RegistryKey clsIDKey = registry32.OpenSubKey(@"Software\Classes\CLSID\" + clsID + @"\LocalServer32") ??
                                              registry64.OpenSubKey(@"Software\Classes\CLSID\" + clsID + @"\LocalServer32"))
                {
                    if (clsIDKey == null)
                    {
                        return false;
                    }
                    string localServer32Path = clsIDKey.GetValue("") as string;
                    if (localServer32Path == null)
                    {
                        return false;
                    }
                    // Takes the first drive-letter path ending in .exe and ignores quotes and
                    // arguments: "C:\Apps\Suite\app.exe" /automation yields C:\Apps\Suite\app.exe.
                    // Commands without a drive-letter path, such as ones built on environment
                    // variables, fail to match and return false.
                    Match exePath = Regex.Match(localServer32Path, @"[a-zA-Z]:\\[\s\S]*?\.exe", RegexOptions.IgnoreCase);
                    if (exePath.Success && File.Exists(exePath.Value))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the per-user class registrations of the active ProgID set into HKEY_LOCAL_MACHINE
        /// in both registry views: first each component's ProgID key, then its CLSID key. Registry
        /// paths are case-insensitive, so SoftWare matches Software.
        /// </summary>
        private static void KingsoftOfficePersonalToProfessional()
        {
            // The old or new set is chosen from isKingsoftOfficeOld, which the static constructor
            // sets before calling this method; only that set is copied.
            string isKingsoftOfficeOldString = isKingsoftOfficeOld ? "Old" : "";
            // CreateSubKey opens or creates the machine key and throws UnauthorizedAccessException
            // without write rights. Copies finished before the throw stay in place.
            if (currentUser32.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Word" + isKingsoftOfficeOldString]) != null)
            {
                CopyRegistryKey(currentUser32.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Word" + isKingsoftOfficeOldString]),
                                localMachine32.CreateSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Word" + isKingsoftOfficeOldString]));
            }
            if (currentUser64.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Word" + isKingsoftOfficeOldString]) != null)
            {
                CopyRegistryKey(currentUser64.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Word" + isKingsoftOfficeOldString]),
                                localMachine64.CreateSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Word" + isKingsoftOfficeOldString]));
            }
            if (currentUser32.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Excel" + isKingsoftOfficeOldString]) != null)
            {
                CopyRegistryKey(currentUser32.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Excel" + isKingsoftOfficeOldString]),
                                localMachine32.CreateSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Excel" + isKingsoftOfficeOldString]));
            }
            if (currentUser64.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Excel" + isKingsoftOfficeOldString]) != null)
            {
                CopyRegistryKey(currentUser64.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Excel" + isKingsoftOfficeOldString]),
                                localMachine64.CreateSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["Excel" + isKingsoftOfficeOldString]));
            }
            if (currentUser32.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["PowerPoint" + isKingsoftOfficeOldString]) != null)
            {
                CopyRegistryKey(currentUser32.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["PowerPoint" + isKingsoftOfficeOldString]),
                                localMachine32.CreateSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["PowerPoint" + isKingsoftOfficeOldString]));
            }
            if (currentUser64.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["PowerPoint" + isKingsoftOfficeOldString]) != null)
            {
                CopyRegistryKey(currentUser64.OpenSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["PowerPoint" + isKingsoftOfficeOldString]),
                                localMachine64.CreateSubKey(@"SoftWare\Classes\" + kingsoftOfficeProgID["PowerPoint" + isKingsoftOfficeOldString]));
            }
            // Entries that are still empty had no CLSID read by IsProgIDCreatable, and they are
            // skipped.
            if (!string.IsNullOrEmpty(kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]))
            {
                if (currentUser32.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]) != null)
                {
                    CopyRegistryKey(currentUser32.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]),
                                    localMachine32.CreateSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]));
                }
                if (currentUser64.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]) != null)
                {
                    CopyRegistryKey(currentUser64.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]),
                                    localMachine64.CreateSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Word" + isKingsoftOfficeOldString]));
                }
            }
            if (!string.IsNullOrEmpty(kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]))
            {
                if (currentUser32.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]) != null)
                {
                    CopyRegistryKey(currentUser32.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]),
                                    localMachine32.CreateSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]));
                }
                if (currentUser64.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]) != null)
                {
                    CopyRegistryKey(currentUser64.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]),
                                    localMachine64.CreateSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["Excel" + isKingsoftOfficeOldString]));
                }
            }
            if (!string.IsNullOrEmpty(kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]))
            {
                if (currentUser32.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]) != null)
                {
                    CopyRegistryKey(currentUser32.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]),
                                    localMachine32.CreateSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]));
                }
                if (currentUser64.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]) != null)
                {
                    CopyRegistryKey(currentUser64.OpenSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]),
                                    localMachine64.CreateSubKey(@"SoftWare\Classes\CLSID\" + kingsoftOfficeClsID["PowerPoint" + isKingsoftOfficeOldString]));
                }
            }
        }

        /// <summary>
        /// Probes every MicrosoftOfficeVersion value as a version number. It keeps the last value,
        /// in Enum.GetValues order, whose Word, Excel and PowerPoint InstallRoot keys all have a
        /// Path value. It runs only when MicrosoftOfficeInstalled is true, so finding no version
        /// key gives Unknown instead of NotInstalled.
        /// </summary>
        private static void GetMicrosoftOfficeVersion()
        {
            foreach (MicrosoftOfficeVersion officeVersion in Enum.GetValues(typeof(MicrosoftOfficeVersion)))
            {
                // Each key is read from the 32-bit view and, only if it is absent there, from the
                // 64-bit view.
                using (RegistryKey word = localMachine32.OpenSubKey(string.Format(microsoftOfficeInstallKeyWord, (int)officeVersion))
                                       ?? localMachine64.OpenSubKey(string.Format(microsoftOfficeInstallKeyWord, (int)officeVersion)))
                {
                    using (RegistryKey excel = localMachine32.OpenSubKey(string.Format(microsoftOfficeInstallKeyExcel, (int)officeVersion))
                                            ?? localMachine64.OpenSubKey(string.Format(microsoftOfficeInstallKeyExcel, (int)officeVersion)))
                    {
                        using (RegistryKey powerPoint = localMachine32.OpenSubKey(string.Format(microsoftOfficeInstallKeyPowerPoint, (int)officeVersion))
                                                     ?? localMachine64.OpenSubKey(string.Format(microsoftOfficeInstallKeyPowerPoint, (int)officeVersion)))
                        {
                            if (word != null && word.GetValue("Path") != null &&
                                excel != null && excel.GetValue("Path") != null &&
                                powerPoint != null && powerPoint.GetValue("Path") != null)
                            {
                                MicrosoftOfficeVersion = officeVersion;
                            }
                        }
                    }
                }
            }
            if (MicrosoftOfficeVersion == MicrosoftOfficeVersion.NotInstalled)
            {
                MicrosoftOfficeVersion = MicrosoftOfficeVersion.Unknown;
            }
        }

        /// <summary>
        /// Sets EnableOnLoad to DWORD 0 under
        /// HKEY_CURRENT_USER\Software\Microsoft\Office\&lt;version&gt;.0\&lt;component&gt;\Security\FileValidation,
        /// using the detected MicrosoftOfficeVersion; officeComponentName is a component key such
        /// as Word. Nothing is written when the Security key exists in neither view, while a
        /// missing FileValidation subkey is created.
        /// </summary>
        public static void DisableMicrosoftOfficeFileValidation(string officeComponentName)
        {
            using (RegistryKey writableKey = currentUser32.OpenSubKey(string.Format(@"Software\Microsoft\Office\{0}.0\{1}\Security", (int)MicrosoftOfficeVersion, officeComponentName), true) ??
                                             currentUser64.OpenSubKey(string.Format(@"Software\Microsoft\Office\{0}.0\{1}\Security", (int)MicrosoftOfficeVersion, officeComponentName), true))
            {
                if (writableKey != null)
                {
                    using (RegistryKey fileValidation = writableKey.CreateSubKey("FileValidation", RegistryKeyPermissionCheck.ReadWriteSubTree))
                        fileValidation.SetValue("EnableOnLoad", 0, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Mirrors DisableMicrosoftOfficeFileValidation but writes 1, under the same path, and does
        /// nothing when the Security key is missing.
        /// </summary>
        public static void EnableMicrosoftOfficeFileValidation(string officeComponentName)
        {
            using (RegistryKey writableKey = currentUser32.OpenSubKey(string.Format(@"Software\Microsoft\Office\{0}.0\{1}\Security", (int)MicrosoftOfficeVersion, officeComponentName), true) ??
                                             currentUser64.OpenSubKey(string.Format(@"Software\Microsoft\Office\{0}.0\{1}\Security", (int)MicrosoftOfficeVersion, officeComponentName), true))
            {
                if (writableKey != null)
                {
                    using (RegistryKey fileValidation = writableKey.CreateSubKey("FileValidation"))
                        fileValidation.SetValue("EnableOnLoad", 1, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Checks the install key in this order: machine 32-bit, machine 64-bit, user 32-bit, user
        /// 64-bit; the first key with an InstallRoot value decides. Its Version text is parsed by
        /// System.Version and only the major part is cast to KingsoftOfficeVersion, so
        /// "10.1.0.1234" gives 10. If no key matches, the result is Unknown.
        /// </summary>
        private static void GetKingsoftOfficeVersion()
        {
            using (RegistryKey keyPath = localMachine32.OpenSubKey(kingsoftOfficeInstallKey))
            {
                using (RegistryKey keyPath64 = localMachine64.OpenSubKey(kingsoftOfficeInstallKey))
                {
                    using (RegistryKey keyPathPersonal = currentUser32.OpenSubKey(kingsoftOfficeInstallKey))
                    {
                        using (RegistryKey keyPathPersonal64 = currentUser64.OpenSubKey(kingsoftOfficeInstallKey))
                        {
                            if (keyPath != null && keyPath.GetValue("InstallRoot") != null)
                            {
                                KingsoftOfficeVersion = (KingsoftOfficeVersion)new Version(keyPath.GetValue("Version").ToString()).Major;
                                return;
                            }
                            if (keyPath64 != null && keyPath64.GetValue("InstallRoot") != null)
                            {
                                KingsoftOfficeVersion = (KingsoftOfficeVersion)new Version(keyPath64.GetValue("Version").ToString()).Major;
                                return;
                            }
                            if (keyPathPersonal != null && keyPathPersonal.GetValue("InstallRoot") != null)
                            {
                                KingsoftOfficeVersion = (KingsoftOfficeVersion)new Version(keyPathPersonal.GetValue("Version").ToString()).Major;
                                return;
                            }
                            if (keyPathPersonal64 != null && keyPathPersonal64.GetValue("InstallRoot") != null)
                            {
                                KingsoftOfficeVersion = (KingsoftOfficeVersion)new Version(keyPathPersonal64.GetValue("Version").ToString()).Major;
                                return;
                            }
                            KingsoftOfficeVersion = KingsoftOfficeVersion.Unknown;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively copies every value, keeping its registry kind, and every subkey from srcKey
        /// into dstKey, which must be writable. Destination values with the same name are
        /// overwritten; other destination values and subkeys are left alone. The default value is
        /// included, since GetValueNames lists it under an empty name when it is set.
        /// </summary>
        private static void CopyRegistryKey(RegistryKey srcKey, RegistryKey dstKey)
        {
            if (srcKey.ValueCount > 0)
            {
                foreach (string valueName in srcKey.GetValueNames())
                {
                    dstKey.SetValue(valueName, srcKey.GetValue(valueName), srcKey.GetValueKind(valueName));
                }
            }
            if (srcKey.SubKeyCount > 0)
            {
                foreach (string subKeyName in srcKey.GetSubKeyNames())
                {
                    // Each child pair is disposed after its subtree is copied, so the number of
                    // open handles is bounded by the depth of the tree.
                    using (RegistryKey srcSubKey = srcKey.OpenSubKey(subKeyName))
                    {
                        using (RegistryKey dstSubKey = dstKey.CreateSubKey(subKeyName))
                        {
                            CopyRegistryKey(srcSubKey, dstSubKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a component name such as Excel to the ProgID of the selected suite. With
        /// KingsoftOffice selected and isKingsoftOfficeOld true, Excel becomes the key ExcelOld and
        /// returns ET.Application. None, or any selection other than the two suites, returns an
        /// empty string.
        /// </summary>
        public static string GetComponentProgID(string officeComponentName)
        {
            string progID = string.Empty;
            if (SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice)
            {
                progID = microsoftOfficeProgID[officeComponentName];
            }
            else if (SelectedOfficeArtisan == SelectedOfficeArtisan.KingsoftOffice)
            {
                progID = isKingsoftOfficeOld ? kingsoftOfficeProgID[officeComponentName + "Old"] : kingsoftOfficeProgID[officeComponentName];
            }
            return progID;
        }
    }
}
