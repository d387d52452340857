/*
 * Settings files: defaults when missing, and a save/load round trip of config.xml and setting.xml.
 */
using GarriTro;
using GarriTro.Config;

namespace Betting.Tests;

/// <summary>
/// Puts this class in one xUnit collection with StartFormsTests, so the two never run in parallel;
/// both change state the whole process shares, such as AppConfig.Instance, AppSetting.Instance and
/// the current directory.
/// </summary>
[Collection("Program state")]
public class SettingsTests
{
    [Fact]
    public void MissingFilesGiveDefaultsAndSavedSettingsLoadBack()
    {
        // A fresh random folder means neither file exists yet, so the first loads below see
        // missing files.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        string config = Path.Combine(folder, "config.xml");
        string setting = Path.Combine(folder, "setting.xml");

        // Loading paths that do not exist must still set both Instance properties, with defaults
        // such as RuleType.None and an AlarmStep of 5.
        AppConfig.Load(config);
        AppSetting.Load(setting);
        Assert.Equal(RuleType.None, AppConfig.Instance!.MainConfig.RuleType);
        Assert.Equal(5, AppSetting.Instance.OtherSet.AlarmStep);

        // Changes are spread over several sections (an enum, a string, a nested list and a URL
        // list) so that the round trip covers each kind.
        AppConfig.Instance.MainConfig.RuleType = RuleType.Impulse;
        AppConfig.Instance.MainConfig.ImpulseRule.Pattern = "P3B";
        AppConfig.Instance.MainConfig.StepPatternRule.Elements.Add(new GarriTro.Config.Rule.StepElement());
        AppConfig.Instance.GameSite.RecentUrls!.Add("http://127.0.0.1/");
        AppConfig.Instance.Save(config);
        AppSetting.Instance.BettingSet.NRPattern = "NRN";
        AppSetting.Instance.Save(setting);

        AppConfig.Load(config);
        AppSetting.Load(setting);
        Assert.Equal(RuleType.Impulse, AppConfig.Instance.MainConfig.RuleType);
        Assert.Equal("P3B", AppConfig.Instance.MainConfig.ImpulseRule.Pattern);
        Assert.Single(AppConfig.Instance.MainConfig.StepPatternRule.Elements);
        Assert.Equal(new[] { "http://127.0.0.1/" }, AppConfig.Instance.GameSite.RecentUrls);
        // The saved NR pattern is checked through its effect after loading, not as the raw string.
        Assert.True(AppSetting.Instance.BettingSet.IsReversedByNR(1));
    }
}
