/*
 * Runs a WinForms window on its own thread beside the game and turns its clicks into Mirror host
 * or client starts. Awake starts that thread, and RunForm builds the window and then blocks in
 * Application.Run. The button handlers never touch the network themselves. They set the static
 * flags and targetIP, and Update, which runs on Unity's main thread each frame, clears a raised
 * flag and calls ExecuteCreateRoom or ExecuteJoinRoom. Both methods return quietly while
 * NetworkManager.singleton is null.
 */
using BepInEx;
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Mirror;

namespace HowToFishDirect
{
    /// <summary>
    /// BepInEx finds and loads the plugin by this attribute. As a Unity component, it gets Awake
    /// once and Update each frame.
    /// </summary>
    [BepInPlugin("com.yourname.howtofishdirect", "How to Fish Direct", "1.3.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// The window thread sets these flags and Update clears them, so several clicks between two
        /// frames collapse into one call.
        /// </summary>
        private static bool shouldCreateRoom = false;
        private static bool shouldJoinRoom = false;
        /// <summary>
        /// The Join handler writes this before raising shouldJoinRoom, so Update reads the address
        /// that belongs to that request.
        /// </summary>
        private static string targetIP = "";

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        void Awake()
        {
            Logger.LogInfo("Мод How to Fish Direct успешно загружен!");
            Thread uiThread = new Thread(RunForm);
            // WinForms needs a single-threaded apartment on the thread that runs its message loop.
            uiThread.SetApartmentState(ApartmentState.STA);
            // A background thread, so an open window does not keep the process alive when the game quits.
            uiThread.IsBackground = true;
            uiThread.Start();
        }

        void Update()
        {
            // Each flag is cleared before its call, so each request runs once. If both flags are
            // raised in the same frame, hosting starts before joining.
            if (shouldCreateRoom) { shouldCreateRoom = false; ExecuteCreateRoom(); }
            if (shouldJoinRoom) { shouldJoinRoom = false; ExecuteJoinRoom(targetIP); }
        }

        /// <summary>
        /// Only the window styles differ from Form; RunForm builds everything else.
        /// </summary>
        public class FocuslessForm : Form
        {
            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    // WS_EX_NOACTIVATE keeps clicks from pulling focus away from the game.
                    // Only a press on the address box activates the window, so that it takes keystrokes.
                    // WS_EX_TOOLWINDOW keeps the window off the taskbar and Alt+Tab.
                    cp.ExStyle |= 0x08000000 | 0x00000080;
                    return cp;
                }
            }
        }

        /// <summary>
        /// This runs on the UI thread only and blocks in Application.Run for as long as the form
        /// stays open.
        /// </summary>
        static void RunForm()
        {
            FocuslessForm form = new FocuslessForm
            {
                Text = "How to Fish · Direct",
                Width = 400,
                Height = 480,
                FormBorderStyle = FormBorderStyle.None,
                BackColor = Color.FromArgb(20, 26, 38),
                StartPosition = FormStartPosition.CenterScreen,
                TopMost = true
            };

            Panel topPanel = new Panel { Dock = DockStyle.Top, Height = 45, BackColor = Color.FromArgb(15, 20, 30) };

            Label lblTitle = new Label
            {
                Text = "How to Fish · Direct",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                Left = 15,
                Top = 12,
                AutoSize = true
            };

            Button btnClose = new Button
            {
                Text = "X",
                FlatStyle = FlatStyle.Flat,
                Width = 30,
                Height = 30,
                Left = 355,
                Top = 8,
                ForeColor = Color.White
            };
            btnClose.FlatAppearance.BorderSize = 0;
            // Closing is final: Application.Run returns, the thread ends, and nothing in this
            // class opens the window again, while the game keeps running.
            btnClose.Click += (s, e) => form.Close();

            topPanel.MouseDown += (s, e) =>
            {
                // Only the left button acts. ReleaseCapture drops the mouse capture the panel took
                // on the press before the message goes to the form's own handle.
                if (e.Button == MouseButtons.Left)
                {
                    ReleaseCapture();
                    SendMessage(form.Handle, 0x00A1, 0x0002, 0);
                }
            };

            topPanel.Controls.Add(lblTitle);
            topPanel.Controls.Add(btnClose);

            Label lblStatus = new Label
            {
                Text = "• Not connected",
                ForeColor = Color.LightGray,
                Font = new Font("Segoe UI", 10, FontStyle.Regular),
                Left = 20,
                Top = 65,
                Width = 360
            };

            Panel hostPanel = new Panel { Left = 20, Top = 110, Width = 345, Height = 60, BackColor = Color.FromArgb(28, 35, 48), Cursor = Cursors.Hand };
            Label lblHostTitle = new Label { Text = "Create Room", ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold), Left = 15, Top = 12, AutoSize = true };
            Label lblHostDesc = new Label { Text = "Host a game and send your IP to a friend", ForeColor = Color.DarkGray, Font = new Font("Segoe UI", 8, FontStyle.Regular), Left = 15, Top = 32, AutoSize = true };
            
            hostPanel.Controls.Add(lblHostTitle);
            hostPanel.Controls.Add(lblHostDesc);

            // The card and each of its children share this handler. The status shows hosting at
            // once, whatever ExecuteCreateRoom later does.
            EventHandler createRoom = (s, e) => {
                shouldCreateRoom = true;
                lblStatus.Text = "• Hosting...";
            };
            hostPanel.Click += createRoom;

            Panel hostAccent = new Panel { Dock = DockStyle.Left, Width = 4, BackColor = Color.Green };
            // The accent is added before the loop below so that it also gets the handler.
            hostPanel.Controls.Add(hostAccent);
            // The card's labels and accent take the clicks that land on them, so they create the room too.
            foreach (Control child in hostPanel.Controls) child.Click += createRoom;

            Panel joinPanel = new Panel { Left = 20, Top = 185, Width = 345, Height = 85, BackColor = Color.FromArgb(28, 35, 48) };
            Label lblJoinTitle = new Label { Text = "Join Room", ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold), Left = 15, Top = 10, AutoSize = true };
            
            TextBox txtIP = new TextBox 
            { 
                Text = "127.0.0.1", 
                Left = 15, 
                Top = 35, 
                Width = 200, 
                BackColor = Color.FromArgb(40, 48, 64), 
                ForeColor = Color.White, 
                BorderStyle = BorderStyle.FixedSingle 
            };
            // Activating here is how the no-activate window gets keyboard input for the address.
            txtIP.MouseDown += (s, e) => form.Activate();

            Button btnJoin = new Button
            {
                Text = "Join →",
                Left = 225,
                Top = 33,
                Width = 100,
                Height = 25,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.Gold,
                BackColor = Color.FromArgb(45, 55, 75)
            };
            btnJoin.FlatAppearance.BorderSize = 0;
            btnJoin.Click += (s, e) => {
                // The text is taken as typed, with no trimming or check, so an empty box is passed
                // on as it is.
                targetIP = txtIP.Text;
                shouldJoinRoom = true;
                lblStatus.Text = "• Connecting to " + targetIP + "...";
            };

            joinPanel.Controls.Add(lblJoinTitle);
            joinPanel.Controls.Add(txtIP);
            joinPanel.Controls.Add(btnJoin);

            Panel joinAccent = new Panel { Dock = DockStyle.Left, Width = 4, BackColor = Color.Orange };
            joinPanel.Controls.Add(joinAccent);

            Label lblFooter = new Label
            {
                Text = "HowToFishDirect v1.3.0 · for game 1.1.3",
                ForeColor = Color.DimGray,
                Font = new Font("Segoe UI", 8),
                Left = 20,
                Top = 420,
                Width = 345,
                TextAlign = ContentAlignment.MiddleCenter
            };

            // Only topPanel is docked; the other controls sit at fixed coordinates inside the 400
            // by 480 window.
            form.Controls.Add(topPanel);
            form.Controls.Add(lblStatus);
            form.Controls.Add(hostPanel);
            form.Controls.Add(joinPanel);
            form.Controls.Add(lblFooter);

            Application.Run(form);
        }

        void ExecuteCreateRoom()
        {
            // With no NetworkManager, this returns without logging, and the status label keeps its
            // hosting text.
            if (NetworkManager.singleton == null) return;
            Logger.LogInfo("Вызов из внешнего окна: Создание комнаты...");
            NetworkManager.singleton.StartHost();
        }

        void ExecuteJoinRoom(string ip)
        {
            if (NetworkManager.singleton == null) return;
            Logger.LogInfo($"Вызов из внешнего окна: Подключение к IP {ip}...");
            // Mirror reads networkAddress when StartClient runs, so the address has to be set
            // first.
            NetworkManager.singleton.networkAddress = ip;
            NetworkManager.singleton.StartClient();
        }
    }
}
