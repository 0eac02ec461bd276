// Job 1, game start: the first scene's machine runs GameStartupCode.
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using Xunit;

namespace SOLRETOR.Tests {
	public class GameStartTests : GameTest {
		/// <summary>
		/// Sets the screen first, then runs a machine whose only state runs GameStartupCode.
		/// </summary>
		void Start(int w, int h, bool full) {
			Host.SetScreen(w, h, full);
			FsmBuilder.Add(new GameObject("Startup"), "Startup").State("Start", new GameStartupCode());
			Host.Step(2);
		}

		[Fact]
		public void SmallWindowIsRaisedKeepingFullscreen() {
			Start(1024, 600, true);
			Assert.Equal(1366, Screen.width);
			Assert.Equal(768, Screen.height);
			Assert.True(Screen.fullScreen);
		}

		/// <summary>
		/// A 1360 by 768 window is left as it is, while 1600 by 700 becomes 1366 by 768.
		/// </summary>
		[Theory]
		[InlineData(1360, 768, 1360, 768)]
		[InlineData(1600, 700, 1366, 768)]
		public void OnlyANarrowOrLowWindowIsResized(int w, int h, int toW, int toH) {
			Start(w, h, false);
			Assert.Equal(new[] { toW, toH }, new[] { Screen.width, Screen.height });
			Assert.False(Screen.fullScreen);
		}
	}
}
