/*
 * Draws an in-game IMGUI panel for starting a Mirror host or joining one at a typed address, with
 * F4 toggling the panel. OnGUI keeps targetIP synced with the text field, and its two buttons call
 * StartLanServer or ConnectToLanServer. Both return without action when NetworkManager.singleton
 * is null; otherwise they start networking and hide the panel.
 */
using BepInEx;
using UnityEngine;
using Mirror;

namespace GambleDirectConnect
{
    [BepInPlugin("com.yourname.gambledirectconnect", "Gamble Direct Connect", "1.3.0")]
    public class Plugin : BaseUnityPlugin
    {
        private string targetIP = "26.x.x.x"; 
        /// <summary>
        /// Starts true so the panel shows on load; F4 and both networking methods change it.
        /// </summary>
        private bool showMenu = true;

        private void Awake()
        {
            Logger.LogInfo("Мод Gamble Direct Connect (Исправленная графика) успешно загружен!");
        }

        private void OnGUI()
        {
            // F4 is read from the KeyUp event, which arrives whichever input system the game uses.
            // Use() only stops later OnGUI handlers from seeing this event.
            if (Event.current != null && Event.current.isKey && Event.current.keyCode == KeyCode.F4 && Event.current.type == EventType.KeyUp)
            {
                showMenu = !showMenu;
                Event.current.Use();
            }

            // Returning here skips all drawing, so no layout calls run while hidden.
            if (!showMenu) return;

            GL.PushMatrix();
            // Saved so the dark tint set below does not carry into other OnGUI code after this
            // panel.
            Color oldColor = GUI.color;
            Color oldBgColor = GUI.backgroundColor;

            GUI.color = Color.white; 
            GUI.backgroundColor = new Color(0.2f, 0.2f, 0.2f, 0.8f);

            GUILayout.BeginArea(new Rect(20, 20, 260, 140), GUI.skin.box);
            GUILayout.Label("=== Gamble LAN Menu ===");
            GUILayout.Label("Press F4 to Hide / Show");
            
            // Returns the edited string each GUI event, capped at 30 characters.
            targetIP = GUILayout.TextField(targetIP, 30);
            
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Host LAN", GUILayout.Height(30)))
            {
                StartLanServer();
            }
            if (GUILayout.Button("Connect (IP)", GUILayout.Height(30)))
            {
                ConnectToLanServer(targetIP);
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            GUI.color = oldColor;
            GUI.backgroundColor = oldBgColor;
            GL.PopMatrix();
        }

        private void StartLanServer()
        {
            if (NetworkManager.singleton == null) return;
            Logger.LogInfo("Запуск LAN Сервера...");
            NetworkManager.singleton.StartHost();
            showMenu = false; // Скрываем меню после запуска
        }

        private void ConnectToLanServer(string ip)
        {
            if (NetworkManager.singleton == null) return;
            Logger.LogInfo("Подключение к серверу: " + ip);
            // Set before StartClient, which reads networkAddress to choose where to connect.
            NetworkManager.singleton.networkAddress = ip; 
            NetworkManager.singleton.StartClient();
            showMenu = false; // Скрываем меню после подключения
        }
    }
}
