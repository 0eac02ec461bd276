// Base of the job tests: each test starts from an empty scene and a fresh persistent folder.
using System;
using System.IO;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRETOR.Tests {
	public abstract class GameTest : IDisposable {
		protected GameTest() {
			Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Host.PersistentDataPath);
			Host.Reset();
		}

		public void Dispose() {
			Host.Reset();
		}
	}
}
