/*
 * Names the selected office suite and the installed major version of each; -1 and 99 serve in both
 * version enums as markers for not installed and unrecognized.
 */
namespace CaldeDor.Prototype.Utility
{
    /// <summary>
    /// 枚举名：SelectedOfficeArtisan
    /// 简述：Office解决方案提供者
    /// </summary>
    public enum SelectedOfficeArtisan
    {
        MicrosoftOffice,
        KingsoftOffice,
        /// <summary>
        /// 代表两者都未安装
        /// </summary>
        None
    }

    /// <summary>
    /// 枚举名：MicrosoftOfficeVersion
    /// 简述：Microsoft Office版本的主版本号，9 = 2000，10 = XP，11 = 2003，12 = 2007，14 = 2010，15 = 2013，16 = 2016
    /// </summary>
    public enum MicrosoftOfficeVersion
    {
        /// <summary>
        /// Negative, so any installed version compares greater, e.g. V2000 = 9 &gt; -1.
        /// </summary>
        NotInstalled = -1,
        V2000 = 9,
        VXP = 10,
        V2003 = 11,
        V2007 = 12,
        /// <summary>
        /// Values are raw major version numbers, so 13 has no member and casting it yields an
        /// unnamed value.
        /// </summary>
        V2010 = 14,
        V2013 = 15,
        V2016 = 16,
        Unknown = 99
    }

    /// <summary>
    /// 枚举名：KingsoftOfficeVersion
    /// 简述：Kingsoft Office版本，8 = 2008， 2012 = 9.31.0.9222， 2013 = 9.31.0.1032，											2014 = 10.1.0.5693
    /// </summary>
    public enum KingsoftOfficeVersion
    {
        NotInstalled = -1,
        V6 = 6,
        V8 = 8,
        V9 = 9,
        V10 = 10,
        Unknown = 99
    }
}
