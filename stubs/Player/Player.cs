// Stand-in for Unity's player, which does the host's part and no more: it starts the game as Unity does after the
// scene loads, sends each command through OnGUI as an event, then a Repaint, and returns the texts that the Repaint drew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
    public sealed class Player
    {
        private MonoBehaviour controller;
        private List<Rect> cells = new List<Rect>();
        private List<float> columns = new List<float>();
        private List<float> rows = new List<float>();

        public string Start()
        {
            foreach (Type type in Assembly.Load("Assembly-CSharp").GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Runs every static method marked with the attribute, once, here and before
                    // the controller is looked up; Unity's player runs each only at the load time
                    // the attribute names.
                    if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
                }
            }
            controller = Object.FindFirstObjectByType<MonoBehaviour>();
            return Repaint();
        }

        public string Execute(string command)
        {
            string[] words = command.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "click":
                    return Send(command, new Event { type = EventType.MouseDown }, rest, null);
                case "type":
                    string[] field = rest.Split(' ', 2);
                    return Send(command, new Event { type = EventType.KeyDown }, field[0], field.Length > 1 ? field[1] : "");
                case "cell":
                case "info":
                    string[] position = rest.Split(' ');
                    int x;
                    int y;
                    if (position.Length != 2 || !int.TryParse(position[0], out x) || !int.TryParse(position[1], out y) ||
                        x < 0 || y < 0 || x >= columns.Count || y >= rows.Count)
                    {
                        return "Não existe a célula \"" + rest + "\".";
                    }
                    Vector2 center = new Vector2(columns[x] + cells[0].width / 2f, rows[y] + cells[0].height / 2f);
                    return Send(command, new Event { type = EventType.MouseDown, button = words[0] == "info" ? 1 : 0, mousePosition = center }, null, null);
                default:
                    return "Comandos: click TEXTO | type RÓTULO TEXTO | cell X Y | info X Y";
            }
        }

        public void Quit() { Object.Destroy(controller); }

        private string Send(string command, Event input, string named, string text)
        {
            GUIFrame.Named = named;
            GUIFrame.Text = text;
            Event.current = input;
            GUIFrame.Clear();
            // Only the first registered MonoBehaviour gets OnGUI, and Start and Update are never
            // called; Unity's player calls OnGUI on every enabled MonoBehaviour for each event and
            // runs Start and Update as well.
            controller.SendMessage("OnGUI");
            GUIFrame.Named = null;
            string unanswered = input.type == EventType.Used ? "" : "Nenhum controlo respondeu a \"" + command + "\".\n";
            return unanswered + Repaint();
        }

        private string Repaint()
        {
            Event.current = new Event { type = EventType.Repaint };
            GUIFrame.Clear();
            controller.SendMessage("OnGUI");
            cells = GUIFrame.Items.Where(item => item.Button && item.Rect.HasValue).Select(item => item.Rect.Value).ToList();
            columns = cells.Select(cell => cell.x).Distinct().OrderBy(x => x).ToList();
            rows = cells.Select(cell => cell.y).Distinct().OrderBy(y => y).ToList();
            StringBuilder frame = new StringBuilder();
            foreach (GUIFrame.Drawn item in GUIFrame.Items)
            {
                if (!string.IsNullOrEmpty(item.Text)) frame.Append(CellOf(item.Rect) + item.Text.Replace('\n', ' ') + "\n");
            }
            return frame.ToString().TrimEnd();
        }

        private string CellOf(Rect? rect)
        {
            if (!rect.HasValue) return "";
            Vector2 center = new Vector2(rect.Value.x + rect.Value.width / 2f, rect.Value.y + rect.Value.height / 2f);
            foreach (Rect cell in cells)
            {
                if (cell.Contains(center)) return "(" + columns.IndexOf(cell.x) + "," + rows.IndexOf(cell.y) + ") ";
            }
            return "";
        }
    }
}
