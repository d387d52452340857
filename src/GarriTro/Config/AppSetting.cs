/*
 * Keeps the whole application's settings in one static instance. Load reads it from an XML file or
 * falls back to defaults, and Save writes whichever instance it is called on. Instance is null
 * until Load runs.
 */
using System.Xml.Serialization;

namespace GarriTro.Config;


/// <summary>
/// 전체 셋팅(설정)에 대한 정보관리
/// </summary>
public class AppSetting
{
    #region 기본 정보
    public MoveSet MoveSet = new MoveSet();
    public BettingSet BettingSet = new BettingSet();
    public OtherSet OtherSet = new OtherSet();
    #endregion

    #region Singleton
    [XmlIgnore]
    public const string DefaultFileName = @"setting.xml";

    [XmlIgnore]
    public static AppSetting Instance { get; private set; } = null!;

    /// <summary>
    /// An empty path means DefaultFileName, resolved against the current working directory. Any
    /// failure, such as a missing file or malformed XML, is caught and replaced by a fresh instance
    /// with Default applied, so Instance is set after every call.
    /// </summary>
    public static void Load(string filePath = "")
    {
        if (filePath == string.Empty)
            filePath = DefaultFileName;

        try
        {
            var info = new XmlSerializer(typeof(AppSetting));
            using (FileStream reader = new FileStream(filePath, FileMode.Open))
            {
                // A successful load does not call Default. Attributes missing from the file keep
                // their C# default values, for example AlarmStep 0, not the values Default would
                // set.
                Instance = (AppSetting)info.Deserialize(reader)!;
            }
        }
        catch (Exception)
        {
            Instance = new AppSetting();
            Instance.Default();
        }
    }

    public void Default()
    {
        MoveSet?.Default();
        BettingSet?.Default();
        OtherSet?.Default();
    }

    public void Save(string filePath = "")
    {
        if (filePath == string.Empty)
            filePath = DefaultFileName;

        var info = new XmlSerializer(typeof(AppSetting));
        // FileMode.Create truncates an existing file. Errors here are not caught and reach the
        // caller.
        using (FileStream writer = new FileStream(filePath, FileMode.Create))
            info.Serialize(writer, this);
    }

    #endregion
}
