// Stand-in for the engine's player, run as a program: `dotnet run --project stubs/Player`. It does the
// player's part and no more: calls the [RuntimeInitializeOnLoadMethod] methods, builds the first
// scene's one object (Entry with its CymasphereSettings), and runs frames until Application.Quit or
// the next scene is loaded. The log goes to the console; the data folder is WELNOTRA_DATA_PATH.
// The exit code is the quit code, 0 when the next scene was reached.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Setup;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Welnotra.Player
{
    public static class Program
    {
        public static int Main(string[] args) => Run();

        public static int Run(int maxFrames = int.MaxValue)
        {
            var assemblies = ProjectAssemblies();
            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, assemblies);

            // The scene's object: its serialized fields are set before it wakes, as a scene load does.
            var settings = ScriptableObject.CreateInstance<CymasphereSettings>();
            settings.resetLoginInfo = false;
            settings.resetLocalDb = false;
            settings.resetRemoteDb = false;
            settings.tweenCapacity = 1250;
            settings.sequenceCapacity = 50;
            var entryObject = new GameObject("Entry");
            entryObject.SetActive(false);
            entryObject.AddComponent<Entry>().settings = settings;
            entryObject.SetActive(true);

            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad, assemblies);
            EngineLoop.RunUntil(() => EngineLoop.QuitCode != null || SceneManager.LoadedSceneNames.Count > 0, maxFrames);
            return EngineLoop.QuitCode ?? 0;
        }

        /// <summary>
        /// The program's assemblies and the libraries that they use, leaving out the runtime's own.
        /// </summary>
        private static Assembly[] ProjectAssemblies()
        {
            var found = new Dictionary<string, Assembly>();
            var next = new Stack<Assembly>(new[] { typeof(Entry).Assembly });
            while (next.Count > 0)
            {
                var assembly = next.Pop();
                if (!found.TryAdd(assembly.FullName, assembly)) continue;
                foreach (var name in assembly.GetReferencedAssemblies())
                    if (!name.Name.StartsWith("System") && !name.Name.StartsWith("Microsoft") && name.Name != "netstandard" && name.Name != "mscorlib")
                        next.Push(Assembly.Load(name));
            }
            return found.Values.ToArray();
        }
    }
}
