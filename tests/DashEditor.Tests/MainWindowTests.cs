using DashEditor.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace DashEditor.Tests
{
    // The language dictionaries are looked up with Application.Current.Resources[key].ToString(),
    // so a missing key throws where the text is shown.
    public class MainWindowTests
    {
        // src/ is found from this source file, wherever the tests are built.
        private static string SrcFolder([CallerFilePath] string thisFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "src");
        }

        private static HashSet<string> DictionaryKeys(string file)
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            return XDocument.Load(Path.Combine(SrcFolder(), file)).Root.Elements()
                .Select(e => (string)e.Attribute(x + "Key")).ToHashSet();
        }

        [Fact]
        public void EveryKeyTheCodeReadsIsInBothLanguages()
        {
            // Texts read by name in the code, and the tooltip of each data-table column, which is
            // keyed by the GalvozaDataVals property the column is generated from.
            HashSet<string> keys = new HashSet<string>();
            foreach (string file in Directory.GetFiles(SrcFolder(), "*.cs", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(file), "Resources\\[\"(\\w+)\"\\]"))
                    keys.Add(m.Groups[1].Value);
            Assert.Contains("DropComponentErrorText", keys);
            string[] noToolTip = { "Value", "BGColor", "ALColor", "WLColor", "NColor", "WHColor", "AHColor", "Error" };
            foreach (PropertyInfo p in typeof(GalvozaDataVals).GetProperties())
                if (!noToolTip.Contains(p.Name))
                    keys.Add(p.Name);

            foreach (string lang in new[] { "Lang.en-US.xaml", "Lang.fr-FR.xaml" })
                Assert.Empty(keys.Except(DictionaryKeys(lang)));
        }
    }
}
