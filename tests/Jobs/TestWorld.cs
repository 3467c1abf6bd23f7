using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Roguelike.Narrative;
using Galnefen;
using BeastBreaker.Roguelike.Prototype;
using Host;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// What the job tests share: the game's data folder, fresh for each test and deleted after it, the start through to
    /// the main menu, the check that the game logged no error, and the serialized fields a scene or prefab would fill.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));

        protected RoguelikeToolbox StartGame()
        {
            RoguelikeToolbox toolbox = Boot.Start(folder);
            Boot.RunUntilSceneSetUp(600);
            return toolbox;
        }

        public virtual void Dispose()
        {
            PlayerLoopRunner.Reset();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        internal static void NoErrors() => Assert.True(Boot.errors.Count == 0, string.Join("\n", Boot.errors.Distinct()));

        /// <summary>The game's narrative as far as a job needs it: one bucket, for a node no test unlocks, so nothing has dialogue.</summary>
        internal static void RegisterNarrative()
        {
            var bucket = ScriptableObject.CreateInstance<NarrativeBucket>();
            bucket.trigger = NarrativeTrigger.UnlockMindmapNode;
            bucket.nodeId = "none";
            AddressablesCatalog.Register("Narrative/None", bucket, "NarrativeBucket");
        }

        /// <summary>Builds as a prefab asset holds it: the objects made meanwhile are in no scene and get no messages.</summary>
        internal static T Prefab<T>(Func<T> build)
        {
            PlayerLoopRunner.buildingPrefabs = true;
            try { return build(); }
            finally { PlayerLoopRunner.buildingPrefabs = false; }
        }

        /// <summary>Runs frames until the condition holds; fails the test after the given frames.</summary>
        internal static void RunUntil(Func<bool> condition, string what, int frames = 6000)
        {
            Assert.True(PlayerLoopRunner.RunUntil(condition, frames), what + " within " + frames + " frames; logged: " + string.Join("\n", Boot.errors));
        }

        /// <summary>Runs frames until the task is done; fails the test on a timeout or a fault.</summary>
        internal static void Run(Task task, int maxFrames = 3000)
        {
            Assert.True(PlayerLoopRunner.RunUntil(() => task.IsCompleted, maxFrames), "timed out; logged: " + string.Join("\n", Boot.errors));
            task.GetAwaiter().GetResult();
        }

        internal static T Run<T>(Task<T> task)
        {
            Run((Task)task);
            return task.Result;
        }

        internal static GameObject Child(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A data asset's sprite, in the Addressables catalogue under a GUID key.</summary>
        internal static AssetReferenceSprite Icon()
        {
            string key = Guid.NewGuid().ToString("N");
            AddressablesCatalog.Register(key, Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
            return new AssetReferenceSprite(key);
        }

        internal static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);

        /// <summary>Sets a serialized field (or one a private setter guards), as a scene, a prefab or the game's own setup would.</summary>
        internal static void Set(object target, string name, object value) => Field(target, name).SetValue(target, value);

        static FieldInfo Field(object target, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
                if ((type.GetField(name, flags) ?? type.GetField($"<{name}>k__BackingField", flags)) is FieldInfo field)
                    return field;
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }

    /// <summary>Stands for a scene whose own setup is another job's (the one a job hands over to): it records its scene data and marks itself set up.</summary>
    public class SceneReached : MonoBehaviour, ISceneDataReceiver
    {
        public static SceneData received;

        public void OnReceivedData(SceneData data)
        {
            received = data;
            AsyncUtils.FireAndForget(() => BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp());
        }
    }
}
