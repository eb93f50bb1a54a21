using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace veldaza.Tests
{
    /// <summary>
    /// Every pack URI that the training centre (009, with 005's images of it), the exercise
    /// editor (012) and the teacher client (011) name for their own assembly, and every relative
    /// resource URI of 009 and 011, is a resource of the built assembly, or the window that asks for
    /// it dies at start.
    /// </summary>
    public class PackUriTests
    {
        static readonly Regex Pack = new Regex(@"(?:pack://application:,,,)?/?([\w.]+);component/([^""'\s]+)");
        static readonly Regex Relative = new Regex(@"Uri\(""([^"":;]+)"",\s*(?:System\.)?UriKind\.Relative\)|<ResourceDictionary Source=""([^""{:;]+)""");

        [Theory]
        [InlineData("veldaza.DallaVel.TrainingCenter", "009_veldazaDallaVelTrainingCenter", "005_veldazaDallaVelCore")]
        [InlineData("veldaza.CloudCude.Evaluate", "012_veldazaCloudCudeEvaluate")]
        [InlineData("veldaza.DallaVel.WPF", "011_veldazaDallaVelWPF")]
        public void EveryResourceTheCodeNamesIsInItsAssembly(string assembly, string part, params string[] others)
        {
            TeacherClient.TeacherClientFixture.Load();
            var names = new HashSet<string>();
            using (var reader = new ResourceReader(Assembly.Load(assembly).GetManifestResourceStream(assembly + ".g.resources")))
                foreach (DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);

            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "veldaza.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            var named = new List<string>();
            foreach (string folder in others.Concat(new[] { part }))
            {
                string src = Path.Combine(root, folder, "src");
                foreach (string file in Directory.EnumerateFiles(src, "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml")))
                {
                    string text = File.ReadAllText(file);
                    named.AddRange(Pack.Matches(text).Cast<Match>().Where(m => m.Groups[1].Value == assembly).Select(m => m.Groups[2].Value));
                    if (folder != part)
                        continue;
                    // A relative URI is taken from the application's (the part's) root, or in XAML from the file's folder.
                    string dir = file.EndsWith(".xaml") ? Path.GetDirectoryName(file).Substring(src.Length).Trim('/') : "";
                    named.AddRange(Relative.Matches(text).Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : dir + "/" + m.Groups[2].Value));
                }
            }

            Assert.NotEmpty(named);
            // A format string's URI ({0}) is filled in at run time.
            var missing = named.Where(n => !n.Contains("{")).Select(ResourceName).Where(n => !names.Contains(n)).Distinct().ToList();
            Assert.True(missing.Count == 0, assembly + " lacks " + string.Join(", ", missing));
        }

        /// <summary>The name WPF gives a resource at this path: escaped and lower case, XAML as BAML.</summary>
        static string ResourceName(string path)
        {
            path = Regex.Replace(path.TrimStart('/'), @"\.xaml$", ".baml");
            return new Uri(new Uri("http://host/"), path).GetComponents(UriComponents.Path, UriFormat.UriEscaped).ToLowerInvariant();
        }
    }
}
