// Stand-in only: the engine's player loop, which Unity runs itself. The player (stubs/Player) and
// the tests drive the engine stand-in through this class alone, on their own thread (the "main
// thread"):
//   EngineLoop.RunFrame(deltaTime = 1/60)   one frame: time advances; pending Start; Update;
//                                           coroutines; LateUpdate; WaitForEndOfFrame coroutines;
//                                           due Destroy calls.
//   EngineLoop.RunFrames(n)                 n frames.
//   EngineLoop.RunUntil(condition, max)     frames until condition() holds (checked before each
//                                           frame); false if it still fails after max frames.
//   EngineLoop.RunRuntimeInitializeMethods(BeforeSceneLoad | AfterSceneLoad, assemblies...)
//                                           calls the [RuntimeInitializeOnLoadMethod] methods of
//                                           that load type (the player calls BeforeSceneLoad
//                                           before building the first scene, the rest after).
//   EngineLoop.RunAudioFilters(gameObject, data, channels)
//                                           one audio callback: OnAudioFilterRead(data, channels)
//                                           on the object's enabled components in order, then
//                                           AudioSettings.dspTime advances by the buffer's length.
//   EngineLoop.QuitCode                     set by Application.Quit(code); the player stops then.
//   EngineLoop.Reset()                      destroys every object and clears the engine's state
//                                           (time, input, quit code, log handlers, loaded scenes),
//                                           for tests; run the RuntimeInitialize methods again after.
// Input.SetKey(key, down) sets a key's state from the next frame on (the stand-in's keyboard).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
        internal static int mainThreadId = Environment.CurrentManagedThreadId;

        public static int? QuitCode { get; internal set; }

        private static readonly MainThreadContext _context = new MainThreadContext();

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            var previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(_context);
            try { Frame(deltaTime); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(previous); }
        }

        private static void Frame(float deltaTime)
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            Time.Advance(deltaTime);
            AudioSettings.dspTimeValue += deltaTime;
            Input.NextFrame();
            Debug.FlushOtherThreads();

            foreach (var b in behaviours.ToArray())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (LifeCycle.Call(b, "Start") is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) LifeCycle.Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.Done && c.Ready()) c.Step();
            _context.Drain();
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) LifeCycle.Call(b, "LateUpdate");
            foreach (var c in coroutines.ToArray())
                if (!c.Done && c.Waiting is WaitForEndOfFrame) c.Step();

            foreach (var d in _destroys.Where(d => d.time <= Time.time).ToArray())
            {
                _destroys.Remove(d);
                Object.DestroyNow(d.obj);
            }
        }

        public static void RunFrames(int n)
        {
            for (var i = 0; i < n; i++) RunFrame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        internal static void ScheduleDestroy(Object obj, float time) => _destroys.Add((obj, time));

        public static void RunRuntimeInitializeMethods(RuntimeInitializeLoadType loadType, params Assembly[] assemblies)
        {
            var types = loadType != RuntimeInitializeLoadType.BeforeSceneLoad ? new[] { loadType } : new[]
            {
                RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad
            };
            var methods = assemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, attr: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.attr != null).ToList();
            foreach (var type in types)
            foreach (var (m, attr) in methods)
                if (attr.loadType == type) m.Invoke(null, null);
        }

        public static void RunAudioFilters(GameObject gameObject, float[] data, int channels)
        {
            foreach (var c in gameObject.components.ToArray())
                if (c is MonoBehaviour b && b.isActiveAndEnabled)
                {
                    var m = b.GetType().GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, new[] { typeof(float[]), typeof(int) }, null);
                    m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, new object[] { data, channels }, null);
                }
            AudioSettings.dspTimeValue += (double)data.Length / Math.Max(1, channels) / AudioSettings.outputSampleRate;
        }

        public static void Reset()
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            foreach (var go in gameObjects.ToArray())
                if (go.transform.parent == null) go.DestroyGameObject();
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            _destroys.Clear();
            QuitCode = null;
            _context.Clear();
            Time.ResetClock();
            Input.ResetState();
            Application.ResetState();
            AudioSettings.ResetState();
            PlayerPrefs.Unload();
            SceneManagement.SceneManager.ResetLoaded();
        }
    }

    // Unity's main-thread synchronization context: an await that starts on the main thread goes on
    // there, in the frame loop, as it does in the player.
    internal sealed class MainThreadContext : System.Threading.SynchronizationContext
    {
        private Queue<(System.Threading.SendOrPostCallback, object)> _queue = new Queue<(System.Threading.SendOrPostCallback, object)>();

        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            lock (this) _queue.Enqueue((d, state));
        }

        public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);

        internal void Drain()
        {
            Queue<(System.Threading.SendOrPostCallback, object)> queue;
            lock (this) (queue, _queue) = (_queue, new Queue<(System.Threading.SendOrPostCallback, object)>());
            while (queue.Count > 0)
            {
                var (d, state) = queue.Dequeue();
                try { d(state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear()
        {
            lock (this) _queue.Clear();
        }
    }
}
