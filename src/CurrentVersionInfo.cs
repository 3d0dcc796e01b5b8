/// <summary>
/// Plain holder with no checks. VersionCode is numeric, while VersionName is text for display.
/// </summary>
public class CurrentVersionInfo
{
    /// <summary>
    /// 是否需要更新
    /// </summary>
    public bool Upgrade { get; set; }

    /// <summary>
    /// 是否强制更新
    /// </summary>
    public bool UpgradeForced { get; set; }

    /// <summary>
    /// 新版本Code
    /// </summary>
    public int VersionCode { get; set; }

    /// <summary>
    /// 新版本name
    /// </summary>
    public string VersionName { get; set; }

    /// <summary>
    /// Ios 下载地址
    /// </summary>
    public string DownloadUrl { get; set; }

    /// <summary>
    /// 升级信息 应先替换下列内容
    /// </summary>
    public string UpgradeMsgs { get; set; }
}
