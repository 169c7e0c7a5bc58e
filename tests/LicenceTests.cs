/*
 * Runs the full Register path into scene 0 with no licence key in the fresh directory. The test
 * expects both licence errors in the log and the engine stopped.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LicenceTests : Host
    {
        [Fact]
        public void StartEndsAtTheLicenceCheckWhenNoKeyIsValid()
        {
            Example.Scenes.Register();
            Engine.LoadScene(0);
            Engine.Step(3);

            Assert.True(Logged("Invalid QLM file detected!"));
            Assert.True(Logged("There is no valid key found on this computer!"));
            Assert.False(Engine.Running);
        }
    }
}
