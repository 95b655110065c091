/*
 * Tests the GambleDirectConnect plug-in through the stub game loop: each test feeds input lines to
 * Program.Frame and checks the printed menu and the TCP connections the stub NetworkManager makes.
 * xUnit builds a new class instance for each test, so each test gets new plug-in instances from
 * Program.Load. Tests that replace NetworkManager.singleton give it their own port, so their
 * listeners and servers do not collide with those of other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BepInEx;
using Game;
using Mirror;
using Xunit;

// The plug-ins share NetworkManager.singleton and the console, as in the game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GambleDirectConnectTests
{
    private const string Menu = "=== Gamble LAN Menu ===";
    private readonly List<BaseUnityPlugin> plugins = Program.Load(typeof(GambleDirectConnect.Plugin).Assembly);

    /// <summary>Runs one frame of the game with a line of input and returns what it printed.</summary>
    public static string Frame(List<BaseUnityPlugin> plugins, string line)
    {
        // Console.Out is swapped for the length of the frame, so the lines the stub controls print
        // during Repaint are captured and returned.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Program.Frame(plugins, line);
        Console.SetOut(console);
        return output.ToString();
    }

    [Fact]
    public void DrawsTheMenuAndF4HidesAndShowsIt()
    {
        // An empty line brings no input event, but Frame still runs the Repaint pass, which is
        // when the stub controls print.
        Assert.Contains(Menu, Frame(plugins, ""));
        // "key F4" arrives as a KeyUp event, and the Repaint pass of the same frame must already
        // show the menu hidden.
        Assert.DoesNotContain(Menu, Frame(plugins, "key F4"));
        Assert.Contains(Menu, Frame(plugins, "key F4"));
    }

    [Fact]
    public void ConnectReachesTheTypedAddressAndHidesTheMenu()
    {
        NetworkManager.singleton = new NetworkManager { port = 7801 };
        TcpListener listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 7801);
        listener.Start();
        // "type" gives a KeyDown event carrying the text, which the stub TextField takes as the
        // field's new content.
        Frame(plugins, "type 127.0.0.2");
        Frame(plugins, "click Connect (IP)");
        // The stub connects on a thread-pool task, so the test waits up to five seconds for the
        // connection to arrive.
        Assert.True(listener.AcceptTcpClientAsync().Wait(5000));
        Assert.DoesNotContain(Menu, Frame(plugins, ""));
    }

    [Fact]
    public void HostLanStartsAServerAndHidesTheMenu()
    {
        NetworkManager.singleton = new NetworkManager { port = 7802 };
        Frame(plugins, "click Host LAN");
        // The TcpClient constructor throws unless the host's listener is already up on port 7802.
        new TcpClient("127.0.0.1", 7802).Close();
        Assert.DoesNotContain(Menu, Frame(plugins, ""));
    }

    [Fact]
    public void WithoutANetworkManagerTheButtonsStartNothingAndTheMenuStays()
    {
        // With no singleton, both buttons must start nothing and the menu must stay drawn.
        NetworkManager.singleton = null;
        Frame(plugins, "click Host LAN");
        Frame(plugins, "click Connect (IP)");
        Assert.Contains(Menu, Frame(plugins, ""));
    }
}
