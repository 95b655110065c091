/*
 * Tests the HowToFishDirect plug-in, which, as these tests expect, opens a Windows Forms window on
 * a thread of its own. The constructor waits for that window, and the helpers click, type and read
 * it through Invoke. Frames of the stub game loop then turn those clicks into NetworkManager calls
 * and status text. Dispose closes each test's window, so the next test's new plug-in instance
 * opens its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BepInEx;
using Game;
using Mirror;
using Xunit;

public class HowToFishDirectTests : IDisposable
{
    private readonly List<BaseUnityPlugin> plugins = Program.Load(typeof(HowToFishDirect.Plugin).Assembly);
    private readonly Form window;

    public HowToFishDirectTests()
    {
        // Polls up to 100 times, 50 ms apart, until the newest open form has a handle and
        // InvokeRequired is true, which means the form belongs to a thread other than the test's.
        for (int tries = 0; tries < 100 && (window == null || !window.IsHandleCreated || !window.InvokeRequired); tries++)
        {
            Thread.Sleep(50);
            window = Application.OpenForms.Cast<Form>().LastOrDefault();
        }
    }

    public void Dispose()
    {
        // The window is closed on its own thread, and a window that is already closed, as after
        // the X test, is skipped.
        if (!window.IsDisposed) window.Invoke((Action)window.Close);
    }

    /// <summary>Finds the control with this text, then on the window's thread clicks it or its panel.</summary>
    private void Click(string text, bool panel = false)
    {
        // Controls must be used on the thread that created them; Invoke runs the click there and
        // blocks until it is handled.
        window.Invoke((Action)(() =>
        {
            Control control = Find(window, text);
            // OnClick is protected, so reflection raises Click directly; with panel set, the click
            // goes to the parent that holds the labelled control.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel ? control.Parent : control, new object[] { EventArgs.Empty });
        }));
    }

    /// <summary>
    /// Reads the first Label placed directly on the window, not one inside a panel.
    /// </summary>
    private string Status() => (string)window.Invoke((Func<string>)(() => window.Controls.OfType<Label>().First().Text));

    /// <summary>
    /// Looks for TextBoxes only one level down, inside the window's direct child controls.
    /// </summary>
    private void Type(string address) => window.Invoke((Action)(() => window.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<TextBox>()).First().Text = address));

    /// <summary>
    /// Depth-first search that gives null when no control has the text; Select is lazy, so the
    /// search stops at the first match.
    /// </summary>
    private static Control Find(Control parent, string text) =>
        parent.Controls.Cast<Control>().Select(control => control.Text == text ? control : Find(control, text)).FirstOrDefault(control => control != null);

    [Fact]
    public void CreateRoomStartsAServer()
    {
        NetworkManager.singleton = new NetworkManager { port = 7803 };
        Click("Create Room", panel: true);
        // The output of two frames is checked, so a start repeated on the second frame would show
        // up as a second Server line.
        string output = GambleDirectConnectTests.Frame(plugins, "") + GambleDirectConnectTests.Frame(plugins, "");
        Assert.Single(output.Split('\n'), line => line.StartsWith("[Mirror] Server"));
        new TcpClient("127.0.0.1", 7803).Close();
        Assert.Equal("• Hosting...", Status());
    }

    [Fact]
    public void ClickOnTheCreateRoomTitleCreatesTheRoomToo()
    {
        NetworkManager.singleton = null;
        // Clicking the title label itself, not its panel, must also set the hosting status, even
        // with no manager.
        Click("Create Room");
        Program.Frame(plugins, "");
        Assert.Equal("• Hosting...", Status());
    }

    [Fact]
    public void JoinConnectsToTheTypedAddress()
    {
        NetworkManager.singleton = new NetworkManager { port = 7804 };
        TcpListener listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 7804);
        listener.Start();
        Type("127.0.0.2");
        Click("Join →");
        Program.Frame(plugins, "");
        Assert.True(listener.AcceptTcpClientAsync().Wait(5000));
        Assert.Equal("• Connecting to 127.0.0.2...", Status());
    }

    [Fact]
    public void SeveralJoinClicksBetweenTwoFramesGiveOneCallWithTheLastAddress()
    {
        NetworkManager.singleton = new NetworkManager { port = 7805 };
        Type("127.0.0.3");
        Click("Join →");
        Type("127.0.0.2");
        Click("Join →");
        string output = GambleDirectConnectTests.Frame(plugins, "") + GambleDirectConnectTests.Frame(plugins, "");
        // Counts the plug-in's own log line, not the stub's Mirror lines; exactly one such line
        // must name the last address typed.
        Assert.Single(output.Split('\n'), line => line.Contains("Подключение к IP 127.0.0.2"));
        // Neither the log nor Mirror may mention the first address.
        Assert.DoesNotContain("127.0.0.3", output);
    }

    [Fact]
    public void CloseButtonClosesTheWindowAndEndsItsThread()
    {
        // Gets the window's thread by reading Thread.CurrentThread on it.
        Thread thread = (Thread)window.Invoke((Func<Thread>)(() => Thread.CurrentThread));
        Click("X");
        // Join gives true only if the thread ends within five seconds, so closing the window must
        // end its thread.
        Assert.True(thread.Join(5000));
    }
}
