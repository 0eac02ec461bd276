// The start: builds the game's first scene (its startup machine and the visual settings), steps frames, prints what ran.
using System;
using SOLRETOR;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using UnityEngine.Audio;

static class Program {
	static void Main() {
		// Sets a known window size first, so the before and after lines show whatever the three
		// frames below change.
		Host.SetScreen(1024, 600, true);
		Console.WriteLine("Window before: {0}x{1}, fullscreen {2}", Screen.width, Screen.height, Screen.fullScreen);
		var visuals = new GameObject("Global visual settings") { tag = "Global visual settings" };
		visuals.AddComponent<GlobalVisualSettings>();
		FsmBuilder.Add(new GameObject("Startup"), "Startup").State("Start", new GameStartupCode(), new ApplySettings());
		// Three frames give the startup machine's actions their turn before the window and mixer
		// are read.
		Host.Step(3);
		Console.WriteLine("Window after: {0}x{1}, fullscreen {2}", Screen.width, Screen.height, Screen.fullScreen);
		var mixer = Resources.Load<AudioMixer>("MainAudioMixer");
		foreach (var name in new[] { "musicVolume", "sfxVolume", "ambienceVolume", "uiVolume" }) {
			float db;
			// The bool that GetFloat returns is ignored, so a name the mixer does not expose still
			// prints a line.
			mixer.GetFloat(name, out db);
			Console.WriteLine("Mixer {0}: {1} dB", name, db);
		}
		Console.WriteLine("UI colour: {0}", GlobalVisualSettings.Instance.uiColor);
	}
}
