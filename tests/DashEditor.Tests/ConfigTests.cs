using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DashEditor.Model;
using DashEditor.Utils;
using Xunit;

namespace DashEditor.Tests
{
    /// <summary>
    /// The WPF-free part of the Document: the fonts list, config settings and data sources shipped
    /// beside the executable, and the files the USB export asks the Document for. Config itself
    /// holds the CAN view model, which reads a WPF resource, so its New/Save/Load is WPF-bound.
    /// </summary>
    public class ConfigTests : IDisposable
    {
        private static readonly string exeDir = AppContext.BaseDirectory;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "doc-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public ConfigTests()
        {
            Directory.CreateDirectory(dir);
            GalvozaLogger.InitGalvozaLogger();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FontsList_HasTheSevenFontsOfTheMenu_EachWithTheElevenFontSizes()
        {
            Document doc = new Document();
            doc.LoadFonts(exeDir + Document.FONTS_FILE);

            // MainWindow finds the fonts of its menu by these friendly names.
            Assert.Equal(new[] { "Droid Sans Mono S", "Droid Sans Mono XL", "CP Mono", "Monaco", "Unispace", "Oxygen Mono", "Monofonto" },
                doc.tableFonts.Select(x => x.sFriendlyName));
            // Labels and digits read pSizes[FontSizes - 1] with FontSizes 1..11.
            Assert.All(doc.tableFonts, f => Assert.True(f.pSizes.Length == 11 && f.pSizes.All(s => s.iHeight > 0 && s.iWidth > 0 && s.fileName != "")));
        }

        [Fact]
        public void ConfigSettings_NameControlsOfMainWindow_AndAnUnknownTypeFallsBackToTheFirst()
        {
            Document doc = new Document();
            doc.LoadConfigSettings(exeDir + Document.CONFIGSETTINGS_FILE);
            string[] xNames = Regex.Matches(File.ReadAllText(exeDir + "MainWindow.xaml"), "x:Name=\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();

            Assert.Contains(doc.ListConfigSettingsSourceItems, x => x.IsAvailable);
            foreach (GalvozaConfigSettings settings in doc.ListConfigSettingsSourceItems)
            {
                Assert.True(settings.ScreenWidth > 0 && settings.ScreenHeight > 0, settings.Type);
                Assert.All(settings.ListModuleSettings, m => Assert.Contains(m.Name, xNames));
                Assert.Equal(Enumerable.Range(1, 16).Select(i => "Led" + i).Concat(Enumerable.Range(1, 16).Select(i => "Led_label" + i)).OrderBy(x => x),
                    settings.ListLedSettings.Select(x => x.Name).OrderBy(x => x));
            }
            // Every type shows or hides the same modules, so that no module stays hidden after a
            // change of type.
            Assert.Single(doc.ListConfigSettingsSourceItems.Select(s => string.Join(",", s.ListModuleSettings.Select(m => m.Name))).Distinct());

            GalvozaConfigSettings formula = doc.ListConfigSettingsSourceItems.First(x => x.Type.Contains("Formula"));
            doc.SelectConfigSettings(formula.Type);
            Assert.Same(formula, doc._ConfigSettings);
            doc.SelectConfigSettings(null);
            Assert.Same(doc.ListConfigSettingsSourceItems[0], doc._ConfigSettings);
        }

        [Fact]
        public void DataSources_AreKeyedByTheirPosition()
        {
            Document doc = new Document();
            doc.ReadDataSourceItems(exeDir + Document.DATASOURCES_FILE);

            // The data table stores the position of the source and the export reads its Code
            // there; V1 imports use source 0.
            Assert.NotEmpty(doc.DataSourceItems.ListDataSourceItems);
            Assert.Equal(Enumerable.Range(0, doc.DataSourceItems.ListDataSourceItems.Count).Select(i => (ushort)i), doc.DataSourceItems.ListDataSourceItems.Select(x => x.Key));
        }

        [Fact]
        public void UsbExportHelpers_WriteTheirFiles_AndReportAFailure()
        {
            Document doc = new Document();
            doc.LoadFonts(exeDir + Document.FONTS_FILE);
            doc.CurrentConfigFontFamily = 1;
            GalvozaPath.GALVOZA_EXPORT = "20260101";
            GalvozaPath.PATH_FONTS = dir + "fonts";
            Directory.CreateDirectory(GalvozaPath.PATH_FONTS);
            File.WriteAllText(Path.Combine(GalvozaPath.PATH_FONTS, doc.tableFonts[1].pSizes[0].fileName), "font");
            string drive = dir + "drive" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(drive);

            Assert.True(doc.ExportFontsToBinary(drive));
            // Header int, 16-byte name, count, then 4 ints and a 32-byte name per size.
            Assert.Equal(4 + 16 + 4 + 11 * (16 + 32), new FileInfo(drive + "Fonts.bin").Length);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(drive + "Fonts.bin")))
            {
                reader.ReadBytes(24);
                Assert.Equal(doc.tableFonts[1].pSizes[0].iHeight, reader.ReadInt32());
            }
            Assert.Equal("font", File.ReadAllText(drive + doc.tableFonts[1].pSizes[0].fileName));

            Assert.True(doc.ExportDashEditorVersion(drive + "Version"));
            Assert.Matches(@"^\d+(\.\d+)*$", File.ReadAllText(drive + "Version"));
            Assert.True(doc.CopyCompatibilityHistoryFile(drive + "Versions.txt"));
            Assert.Equal(File.ReadAllText(exeDir + Document.VERSIONS_FILE), File.ReadAllText(drive + "Versions.txt"));

            string noDrive = dir + "missing" + Path.DirectorySeparatorChar;
            Assert.False(doc.ExportFontsToBinary(noDrive));
            Assert.False(doc.ExportDashEditorVersion(noDrive + "Version"));
            Assert.False(doc.CopyCompatibilityHistoryFile(noDrive + "Versions.txt"));
        }
    }
}
