// Job 24, links, build id and loading screen: opened URLs, the update check against a local server, the build id text, loading images and tips.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Covers the links panel's update check, the build id text, URL opening, the loading screen
	/// and camera switching. Opened addresses are read back from Host.OpenedUrls, and the update
	/// check only reaches the local UpdateServer.
	/// </summary>
	public class LinksAndLoadingTests : GameTest {
		/// <summary>
		/// The manifest read as a resource: build 41, a commit id whose first twelve characters
		/// appear in the build text, and a 64-bit Windows target that shortens to "win64".
		/// </summary>
		const string Manifest = "{\"buildNumber\":\"41\",\"scmCommitId\":\"0123456789abcdef\",\"cloudBuildTargetName\":\"default-windows-desktop-64-bit\"}";

		// The web proxy on 127.0.0.1 (a free port) that answers every GET with one status and body, so the game's
		// constant URL reaches this machine only; it serves at most 4 requests and is stopped on Dispose.
		// (Mono's HttpListener answers 400 to a proxy's absolute URL unless bound to every address, hence plain TCP.)
		sealed class UpdateServer : IDisposable {
			/// <summary>
			/// Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
			/// the proxy is set.
			/// </summary>
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			/// <summary>
			/// Saved so that Dispose can restore the proxy the rest of the process uses.
			/// </summary>
			readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
			readonly Thread thread;
			/// <summary>
			/// Holds the request line of each request served, added under a lock because the server
			/// thread writes it.
			/// </summary>
			public readonly List<string> Asked = new List<string>();

			public UpdateServer(string body, int status = 200) {
				listener.Start();
				// For each connection, the thread records the request line, skips header lines up
				// to the blank one, then answers with the status and body. Content-Length is
				// body.Length, which equals the byte count because the body is ASCII.
				thread = new Thread(() => {
					try {
						for (int n = 0; n < 4; n++)
							using (var c = listener.AcceptTcpClient()) using (var s = c.GetStream()) {
								var r = new StreamReader(s, Encoding.ASCII);
								lock (Asked) Asked.Add(r.ReadLine());
								while (!string.IsNullOrEmpty(r.ReadLine())) { }
								var bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " Status\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
								s.Write(bytes, 0, bytes.Length);
							}
					} catch (Exception) { }
				}) { IsBackground = true };
				thread.Start();
				// From here on, every WebRequest that uses the default proxy goes to this
				// listener.
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
			}

			public void Dispose() {
				WebRequest.DefaultWebProxy = proxy;
				listener.Stop();
				// Waits up to two seconds for the server thread to end.
				thread.Join(2000);
			}
		}

		/// <summary>
		/// Kept inactive while the groups are assigned, so the component starts with both set; the
		/// available group starts hidden and the up-to-date group shown.
		/// </summary>
		static GameLinksUI NewLinks(out GameObject available, out GameObject notAvailable) {
			var go = new GameObject("Links");
			go.SetActive(false);
			var links = go.AddComponent<GameLinksUI>();
			links.updateAvailableGroup = available = new GameObject("Update available");
			links.updateNotAvailableGroup = notAvailable = new GameObject("Up to date");
			available.SetActive(false);
			go.SetActive(true);
			return links;
		}

		[Fact]
		public void UpdateCheckFindsNewerBuildAndButtonsOpenUrls() {
			Host.AddResource("UnityCloudBuildManifest.json", new TextAsset(Manifest));
			GameObject available, upToDate;
			var links = NewLinks(out available, out upToDate);
			var site = new GameObject("Website").AddComponent<Button>();
			site.onClick.AddListener(links.OpenWebsiteUrl);
			var download = new GameObject("Download").AddComponent<Button>();
			download.onClick.AddListener(links.OpenDownloadUrl);
			using (var server = new UpdateServer("42")) {
				// Two frames let the check send its one request and handle the reply before the
				// server is disposed.
				Host.Step(2);
				Assert.Equal(new[] { "GET http://updates.example/builds/latest_build.txt HTTP/1.1" }, server.Asked);
			}
			// The served build 42 is newer than the manifest's 41, so only the update-available
			// group shows and the download link names build 42.
			Assert.True(available.activeSelf);
			Assert.False(upToDate.activeSelf);

			site.onClick.Invoke();
			download.onClick.Invoke();
			Assert.Equal(new[] { "http://game.example/", "http://updates.example/builds/ST-Earth-64bit-42.zip" }, Host.OpenedUrls);
		}

		/// <summary>
		/// In the first row the served build equals the manifest's, so up to date is shown. A
		/// non-numeric body, a 404 or a missing manifest leave both groups hidden, and the download
		/// falls back to "latest".
		/// </summary>
		[Theory]
		[InlineData("41", 200, true, true, "41")]
		[InlineData("soon", 200, true, false, "latest")]
		[InlineData("42", 404, true, false, "latest")]
		[InlineData("42", 200, false, false, "latest")]
		public void UpdateCheckShowsUpToDateOrLeavesGroupsOnFailure(string latest, int status, bool manifest, bool upToDateShown, string downloadName) {
			if (manifest) Host.AddResource("UnityCloudBuildManifest.json", new TextAsset(Manifest));
			GameObject available, upToDate;
			var links = NewLinks(out available, out upToDate);
			// Hidden first so that a failed check, which leaves both groups hidden, can be told
			// apart from success.
			upToDate.SetActive(false);
			using (new UpdateServer(latest, status)) Host.Step(2);
			Assert.False(available.activeSelf);
			Assert.Equal(upToDateShown, upToDate.activeSelf);
			// The download names the build read from the server, else the generic "latest" file.
			links.OpenDownloadUrl();
			Assert.Equal("http://updates.example/builds/ST-Earth-64bit-" + downloadName + ".zip", Host.OpenedUrls.Single());
		}

		[Fact]
		public void BuildIdReplacesPlaceholderOrShowsNA() {
			var none = new GameObject("No manifest").AddComponent<ReplacePlaceholderWithBuildId>();
			none.GetComponent<Text>().text = "Build [BuildId]";
			Host.Step();
			// Without a manifest resource, the placeholder becomes "N/A".
			Assert.Equal("Build N/A", none.GetComponent<Text>().text);

			Host.AddResource("UnityCloudBuildManifest.json", new TextAsset(Manifest));
			var text = new GameObject("Version").AddComponent<Text>();
			text.text = "v. [BuildId] of ST";
			text.gameObject.AddComponent<ReplacePlaceholderWithBuildId>();
			Host.Step();
			Assert.Equal("v. 41 (0123456789ab) of ST", text.text);
			Assert.Equal(41, UCBManifest.Read().BuildNumber);
			Assert.Equal("win64", UCBManifest.ShortenTargetName(UCBManifest.Read().cloudBuildTargetName));
			Assert.Equal("win32", UCBManifest.ShortenTargetName("default-windows-desktop-32-bit"));
			Assert.Equal("linux", UCBManifest.ShortenTargetName("linux"));
			// A build number that is not a number reads as 0.
			Assert.Equal(0, new UCBManifest { buildNumber = "beta" }.BuildNumber);
		}

		[Fact]
		public void OpenUrlActionOnEachEntryAndOnDemandButton() {
			// OpenURL opens its address on every entry to its state: once at start, and again when
			// "back" then "open" return to it. The button click adds the third.
			var fsm = FsmBuilder.Add(new GameObject("Menu")).State("Open", new OpenURL { url = "http://forum.example/" }).State("Idle")
				.Transition("Open", "back", "Idle").Transition("Idle", "open", "Open");
			var onDemand = new GameObject("Discord").AddComponent<OpenUrlOnDemand>();
			onDemand.url = "http://chat.example/";
			var button = onDemand.gameObject.AddComponent<Button>();
			button.onClick.AddListener(onDemand.OpenUrl);
			Host.Step();
			fsm.SendEvent("back");
			fsm.SendEvent("open");
			button.onClick.Invoke();
			Assert.Equal(new[] { "http://forum.example/", "http://forum.example/", "http://chat.example/" }, Host.OpenedUrls);
		}

		[Fact]
		public void LoadingScreenPicksImageFromSuffixRangeAndTip() {
			// Registers eight images with suffixes 1 to 8; the default range is expected to pick
			// only from 1 to 7.
			var sprites = Enumerable.Range(1, 8).Select(i => { var s = new Sprite { name = "RASC" + i }; Host.AddResource("LoadingScreens/RASC" + i, s); return s; }).ToArray();
			var go = new GameObject("Loading");
			go.SetActive(false);
			var screen = go.AddComponent<LoadingScreen>();
			screen.image = go.AddComponent<Image>();
			screen.tipsText = new GameObject("Tip").AddComponent<Text>();
			screen.tips = new[] { "Repair the hull", "Mind the fuel" };
			go.SetActive(true);
			Assert.Contains(screen.image.sprite, sprites);
			var seen = new HashSet<string>();
			var tips = new HashSet<string>();
			// Over 200 reloads, every image from 1 to 7 and both tips are expected to appear at
			// least once.
			for (int i = 0; i < 200; i++) { screen.Reload(); seen.Add(screen.image.sprite.name); tips.Add(screen.tipsText.text); }
			Assert.Equal(Enumerable.Range(1, 7).Select(i => "RASC" + i), seen.OrderBy(n => n));
			Assert.Equal(screen.tips.OrderBy(t => t), tips.OrderBy(t => t));

			// No tips: the image still changes and no text is needed.
			screen.tips = new string[0];
			screen.tipsText = null;
			// The range 8 to 9 leaves only suffix 8, with the upper bound again never picked.
			screen.minSuffix = 8; screen.maxSuffix = 9;
			screen.Reload();
			Assert.Same(sprites[7], screen.image.sprite);
		}

		[Fact]
		public void CamerasOffWhileLoadingExceptLoadingOneAllBackAfter() {
			var world = new GameObject("World camera").AddComponent<Camera>();
			var ui = new GameObject("UI camera").AddComponent<Camera>();
			var off = new GameObject("Off camera").AddComponent<Camera>();
			// A camera that was already off is still turned on after loading.
			off.enabled = false;
			// The camera tagged as the loading screen panel is the one kept on during loading.
			var loading = new GameObject("Loading camera") { tag = "Loading screen panel" }.AddComponent<Camera>();
			var fsm = FsmBuilder.Add(new GameObject("Loader")).State("Loading", new DisableCamerasWhileLoading()).State("Done").Transition("Loading", "loaded", "Done");
			Host.Step();
			Assert.False(world.enabled || ui.enabled || off.enabled);
			Assert.True(loading.enabled);
			fsm.SendEvent("loaded");
			Assert.True(world.enabled && ui.enabled && off.enabled && loading.enabled);
		}
	}
}
