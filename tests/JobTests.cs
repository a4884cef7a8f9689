using System;
using System.Linq;
using Prisma.Example;
using Prisma.Main;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prisma.Tests
{
    /// <summary>The jobs of the game, played with keys on the scene that Level builds.</summary>
    public class JobTests
    {
        public JobTests()
        {
            Engine.Clear();
            Level.Build();
        }

        static void Hold(float seconds, params KeyCode[] keys)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                Engine.Step(keys);
            }
        }

        static void Press(params KeyCode[] keys)
        {
            Engine.Step(keys);
            Engine.Step();
        }

        static GameObject Find(string name, int nth = 0) => Engine.Objects.Where(o => o.name == name).ElementAt(nth);

        static T Get<T>(string name, int nth = 0) => Find(name, nth).GetComponent<T>();

        [Fact]
        public void Start_NothingMovesBeforeE_ThenFloorOneBegins()
        {
            Hold(1);
            Assert.Equal(0, Find("Guard").transform.position.x);
            Assert.Equal(0, Find("Main Camera").transform.position.y);

            Press(KeyCode.E);
            Hold(1);
            Assert.True(Get<Animator>("Menu").GetBool("Ready"));
            Assert.Equal(1, Get<GameMngr>("Manager").RLevel());
            var music = Get<AudioSource>("Main Camera");
            Assert.Equal("floor 1 music", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.InRange(Find("Main Camera").transform.position.y, 1, 2.25f);
        }
    }
}
