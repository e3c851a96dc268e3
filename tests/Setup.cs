// The game's world is global (one player loop, one scene), as in Unity: tests run one at a time, each on a fresh world.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GartaRel.Tests
{
    public abstract class WorldTest : IDisposable
    {
        protected WorldTest() { PlayerLoop.Reset(); UnityEngine.Random.InitState(1); Debug.unityLogger.logEnabled = false; }
        public void Dispose() => PlayerLoop.Reset();
    }
}
