/*
 * Tests of AppLanguages, which MainWindow uses for every label. One class, because CurrentCode is
 * static and shared by every test.
 */
using System.Globalization;
using DravoMex;
using Xunit;

namespace DravoMex.Tests;

public class AppLanguagesTests
{
    /// <summary>
    /// The active table wins and an unknown key comes back as itself; every table carries every
    /// key, so the English step between them has no key to show.
    /// </summary>
    [Fact]
    public void TFallsBackFromActiveTableToEnglishToKey()
    {
        AppLanguages.CurrentCode = "DE";
        Assert.Equal("Beenden", AppLanguages.T("trayExit"));
        Assert.Equal("noSuchKey", AppLanguages.T("noSuchKey"));
    }

    [Fact]
    public void CurrentCodeTakesOnlyExactCodes()
    {
        AppLanguages.CurrentCode = "tr";
        Assert.Equal("EN", AppLanguages.CurrentCode);
        AppLanguages.CurrentCode = "DE";
        AppLanguages.CurrentCode = "XX";
        Assert.Equal("EN", AppLanguages.CurrentCode);
    }

    [Theory]
    [InlineData("tr-TR", "TR")]
    [InlineData("zh-TW", "ZH")]
    [InlineData("nl-NL", "EN")]
    public void DetectDefaultLanguageFollowsUiCulture(string culture, string expected)
    {
        var saved = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            Assert.Equal(expected, AppLanguages.DetectDefaultLanguage());
        }
        finally
        {
            CultureInfo.CurrentUICulture = saved;
        }
    }

    [Fact]
    public void EverySupportedLanguageHasATable()
    {
        foreach (var language in AppLanguages.SupportedLanguages)
        {
            AppLanguages.CurrentCode = language.Code;
            Assert.Equal(language.Code, AppLanguages.CurrentCode);
        }
    }
}
