/*
 * Runs the scene from Game.Begin through Engine.Frame in fixed 1/60 s steps and checks the cube's
 * rotation, the button colour, bullets, ghosts and key presses. Packets are real UDP datagrams
 * sent over loopback. Send waits until the cube's lastReceivedUDPPacket holds the exact text, then
 * runs two frames so the cube applies it. As the tests build them, a packet has eight
 * semicolon-separated fields: four of rotation, three of gravity and a press flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of ../shared/JOBS.md, through the start's scene and the stand-in's frame loop, with
/// real datagrams to port 3333. One class, so the tests never run in parallel on that port.
/// </summary>
public class JobTests {
	const float FrameTime = 1 / 60f;
	/// <summary>
	/// The four rotation fields (0, 0, 0, 1) with a trailing separator, so a test appends three
	/// gravity fields and the press flag.
	/// </summary>
	const string Upright = "0;0;0;1;";

	static GameObject Find(string name) {
		return Engine.objects.Find(o => o.name == name);
	}

	static int Count(string nameEnd) {
		return Engine.objects.Count(o => o.name.EndsWith(nameEnd));
	}

	static CubeController Cube() {
		return Find("Cube").GetComponent<CubeController>();
	}

	static void Run(int frames) {
		for (int frame = 0; frame < frames; frame++) Engine.Frame(FrameTime);
	}

	static void Begin() {
		Game.Begin();
		Engine.Frame(FrameTime);
	}

	/// <summary>Sends until the cube's receive thread holds the packet, then lets Update apply it.</summary>
	static void Send(string packet) {
		CubeController cube = Cube();
		// Clearing the field first keeps an earlier packet with the same text from ending the loop
		// before this one arrives.
		cube.lastReceivedUDPPacket = "";
		byte[] data = Encoding.UTF8.GetBytes(packet);
		using (var sender = new UdpClient()) {
			// Resends up to 100 times, 50 ms apart (about five seconds), because a datagram can be
			// lost or sent before the receiver listens. The assert below fails if none got
			// through.
			for (int i = 0; i < 100 && cube.lastReceivedUDPPacket != packet; i++) {
				sender.Send(data, data.Length, "127.0.0.1", 3333);
				Thread.Sleep(50);
			}
		}
		Assert.Equal(packet, cube.lastReceivedUDPPacket);
		Run(2);
	}

	/// <summary>
	/// q and -q are the same rotation, so the sign of the dot product is ignored: identity against
	/// (0, 0, 0, -1) gives -1 and passes.
	/// </summary>
	static void AssertRotation(Quaternion expected, Quaternion actual) {
		float dot = expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w;
		Assert.True(Math.Abs(dot) > 0.9999f, "expected " + expected + ", got " + actual);
	}

	static Color ButtonColour() {
		return Find("Button").GetComponent<Renderer>().material.color;
	}

	static GameObject WaitForGhost(string name) {
		for (int frame = 0; frame < 600 && Find(name) == null; frame++) Engine.Frame(FrameTime);
		return Find(name);
	}

	[Fact]
	public void CubeFollowsTheController() {
		Begin();
		Send("0;0;0.6;0.8;0;0;9.8;0");
		AssertRotation(new Quaternion(0, 0.6f, 0, -0.8f), Find("Cube").transform.rotation);
	}

	[Fact]
	public void GravityPicksTheWeaponColour() {
		Begin();
		Send(Upright + "0;9.8;0;0");
		Assert.Equal(new Color(0.13f, 0.49f, 1.0f, 1.0f), ButtonColour());
		Send(Upright + "0;-9.8;0;0");
		Assert.Equal(new Color(0.14f, 0.97f, 0.23f, 1.0f), ButtonColour());
		Send(Upright + "9.8;0;0;0");
		Assert.Equal(new Color(1.0f, 0.17f, 0.17f, 1.0f), ButtonColour());
		Send(Upright + "-9.8;0;0;0");
		Assert.Equal(new Color(0.98f, 0.94f, 0.05f, 1.0f), ButtonColour());
		Send(Upright + "0;0;9.8;0");
		Assert.Equal(Color.white, ButtonColour());
	}

	[Fact]
	public void PressFiresOneBulletOfTheCurrentColour() {
		Begin();
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try {
			var shots = new[] { "0;9.8;0 Blue", "0;-9.8;0 Green", "9.8;0;0 Red", "-9.8;0;0 Yellow" };
			for (int i = 0; i < shots.Length; i++) {
				string gravity = shots[i].Split(' ')[0], colour = shots[i].Split(' ')[1];
				Send(Upright + gravity + ";1");
				Run(12);
				Assert.Equal(i + 1, Count("Bullet(Clone)"));
				GameObject bullet = Engine.objects.Last(o => o.name.EndsWith("Bullet(Clone)"));
				Assert.Equal(colour, bullet.tag);
				Vector3 velocity = bullet.GetComponent<Rigidbody>().velocity;
				Assert.Equal(0, velocity.x, 3);
				Assert.Equal(-8, velocity.y, 3);
				Assert.Contains("Sound " + colour.ToLowerInvariant() + "Sound", output.ToString());
				// Releases between shots, so each press in the loop starts with the press flag at
				// 0.
				Send(Upright + gravity + ";0");
			}
			// With gravity along z the button is white, and a press there adds no bullet.
			Send(Upright + "0;0;9.8;1");
			Assert.Equal(4, Count("Bullet(Clone)"));
			// Six seconds of frames; every bullet fired above must be gone by then.
			Run(6 * 60);
			Assert.Equal(0, Count("Bullet(Clone)"));
		} finally {
			Console.SetOut(console);
		}
	}

	[Fact]
	public void BadPacketsChangeNothing() {
		Begin();
		Send("0;0;0.6;0.8;0;9.8;0;0");
		// Seven fields, one short; the next packet has a non-number in its first field with the
		// press flag set.
		Send(Upright + "9.8;0;0");
		Send("x;0;0;1;9.8;0;0;1");
		AssertRotation(new Quaternion(0, 0.6f, 0, -0.8f), Find("Cube").transform.rotation);
		Assert.Equal(new Color(0.13f, 0.49f, 1.0f, 1.0f), ButtonColour());
		Assert.Equal(0, Count("Bullet(Clone)"));
	}

	[Fact]
	public void RRecalibrates() {
		Begin();
		Send("0;0;0.6;0.8;0;0;9.8;0");
		Input.Press("r");
		Run(2);
		AssertRotation(Quaternion.identity, Find("Cube").transform.rotation);
	}

	[Fact]
	public void GhostsSpawnAndDrift() {
		// Time.time carries on across tests, so only the difference from before Begin is checked.
		// The first blue ghost must appear within 0.1 s after its spawnDelay of 3 s.
		float begun = Time.time;
		Begin();
		GhostManager blue = Find("BlueGhostManager").GetComponent<GhostManager>();
		GameObject ghost = WaitForGhost("BlueGhost(Clone)");
		Assert.InRange(Time.time - begun, blue.spawnDelay, blue.spawnDelay + 0.1f);
		Assert.Equal(-10, ghost.transform.position.x);
		GameObject other = WaitForGhost("RedGhost(Clone)");
		float x = ghost.transform.position.x, otherX = other.transform.position.x;
		Run(60);
		// Over 60 frames (one second), a direction of 2 moves the blue ghost about +2 in x and the
		// red one's -2 moves it about -2, to one decimal place.
		Assert.Equal(x + 2, ghost.transform.position.x, 1);
		Assert.Equal(otherX - 2, other.transform.position.x, 1);
		Run(20 * 60);
		Assert.DoesNotContain(ghost, Engine.objects);
	}

	[Fact]
	public void OnlyABulletOfTheGhostsColourKillsIt() {
		Begin();
		GameObject blue = WaitForGhost("BlueGhost(Clone)");
		GameObject red = WaitForGhost("RedGhost(Clone)");
		// Puts the blue ghost just beside the point below the cube where an upright cube's bullets
		// go.
		blue.transform.position = new Vector3(-0.5f, -5, 0);
		Send(Upright + "0;9.8;0;1");
		Run(60);
		Assert.DoesNotContain(blue, Engine.objects);
		Assert.Equal(0, Count("Bullet(Clone)"));

		Send(Upright + "0;9.8;0;0");
		red.transform.position = new Vector3(0.5f, -5, 0);
		Send(Upright + "0;9.8;0;1");
		Run(60);
		Assert.Contains(red, Engine.objects);
		Assert.Equal(0, Count("Bullet(Clone)"));
	}

	[Fact]
	public void SpaceRestartsTheScene() {
		Begin();
		GameObject cube = Find("Cube");
		Send("0;0;0.6;0.8;0;9.8;0;1");
		Input.Press("r");
		WaitForGhost("BlueGhost(Clone)");
		Input.Press("space");
		Run(2);
		Assert.NotSame(cube, Find("Cube"));
		Assert.Equal(0, Count("(Clone)"));
		Send("0;0;0.6;0.8;0;9.8;0;0");
		// Gives the same rotation as in CubeFollowsTheController, so the new cube keeps nothing of
		// the r pressed before the restart.
		AssertRotation(new Quaternion(0, 0.6f, 0, -0.8f), Find("Cube").transform.rotation);
	}

	[Fact]
	public void EscapeQuitsAndAbortsTheReceiveThread() {
		Begin();
		var thread = (Thread) typeof(CubeController).GetField("receiveThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Cube());
		Input.Press("escape");
		Engine.Frame(FrameTime);
		Assert.False(Engine.running);
		// Join returning true within five seconds shows the receive thread ended.
		Assert.True(thread.Join(5000));
	}
}
