/*
 * Checks that RegistAction.Regist, run as the entry point of a small program built on the fly and
 * run in an application domain of its own, writes the current user's class entries for four
 * extensions. The constructor and Dispose both delete those keys, so each test starts and ends
 * with none of them. The fact then reads back each extension's default value and the open command
 * of its class.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Win32;
using veldaza.CloudCude.Evaluate;
using Xunit;

namespace veldaza.Tests.Evaluate
{
    /// <summary>
    /// The file associations that the editor writes at every start, in the current user's classes
    /// (the registry that Mono emulates under the tests' HOME).
    /// </summary>
    [Collection("Evaluate")]
    public class RegistActionTests : IDisposable
    {
        /// <summary>
        /// Each extension gets two keys: ".ext" naming the class, and the class key holding the
        /// open command.
        /// </summary>
        static readonly string[] extensions = { "jgw", "jge", "jgt", "jgs" };

        public RegistActionTests()
        {
            // Clears entries left by an earlier run, so the fact sees only what Regist writes now.
            Dispose();
        }

        public void Dispose()
        {
            foreach (string ext in extensions)
            {
                // The false argument makes a missing key no error, so clearing an empty registry
                // passes.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\." + ext, false);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\jg.CloudCude.Evaluate." + ext, false);
            }
        }

        /// <summary>
        /// Runs RegistAction.Regist as the start of a program of its own: RegistModel takes the
        /// program's path from the entry assembly, which the test runner's domain does not have.
        /// </summary>
        static void RegistAtStart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "regist-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Save access lets the assembly be written to disk, because ExecuteAssembly in the new
            // domain runs a file.
            var program = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("RegistStart"), AssemblyBuilderAccess.Save, folder);
            TypeBuilder start = program.DefineDynamicModule("RegistStart", "RegistStart.exe").DefineType("Start", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            MethodBuilder main = start.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            ILGenerator il = main.GetILGenerator();
            // Main's whole body is a call to Regist and a return, so Regist must take no
            // arguments.
            il.Emit(OpCodes.Call, typeof(RegistAction).GetMethod("Regist"));
            il.Emit(OpCodes.Ret);
            start.CreateType();
            program.SetEntryPoint(main);
            program.Save("RegistStart.exe");
            // ApplicationBase is the editor's folder, so the new domain can resolve the editor
            // assembly that Main calls.
            AppDomain domain = AppDomain.CreateDomain("RegistStart", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(RegistAction).Assembly.Location) });
            try
            {
                domain.ExecuteAssembly(Path.Combine(folder, "RegistStart.exe"));
            }
            finally
            {
                // The domain is unloaded before the folder is deleted, so the saved exe is no
                // longer in use.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FourExtensionsOpenWithTheEditor()
        {
            RegistAtStart();

            foreach (string ext in extensions)
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\." + ext))
                {
                    Assert.Equal("jg.CloudCude.Evaluate." + ext, key.GetValue(null));
                }
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\jg.CloudCude.Evaluate." + ext + @"\shell\open\Command"))
                {
                    // The command quotes the exe's path and then "%1", the path of the file being
                    // opened.
                    Assert.EndsWith("veldaza.CloudCude.Evaluate.exe\" \"%1\"", (string)key.GetValue(null));
                }
            }
        }
    }
}
