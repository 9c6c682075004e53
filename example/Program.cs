// Stands in for Unity's player: runs the scene's frames in real time (about 30 a second) with the terminal's
// keys, and draws each frame as text: the camera's view, a character a world unit, then the HUD.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

Dictionary<ConsoleKey, KeyCode> keyCodes = new Dictionary<ConsoleKey, KeyCode>
{
    [ConsoleKey.W] = KeyCode.W, [ConsoleKey.E] = KeyCode.E, [ConsoleKey.Escape] = KeyCode.Escape
};

Scene.Build();

Console.Clear();

Console.CursorVisible = false;

Stopwatch clock = Stopwatch.StartNew();

while (!Application.quitCalled)
{
    Thread.Sleep(33);

    // A key typed since the last frame is held in this one
    List<KeyCode> keys = new List<KeyCode>();

    while (Console.KeyAvailable)
        if (keyCodes.TryGetValue(Console.ReadKey(true).Key, out KeyCode key))
            keys.Add(key);

    Application.RunFrame((float)clock.Elapsed.TotalSeconds, keys.ToArray());

    clock.Restart();

    Draw();
}

Console.CursorVisible = true;

// Gold cells as '.', each enabled sprite in front of the camera by its object's first letter
static void Draw()
{
    Camera camera = Camera.main;

    gridScript grid = GameObject.Find("Grid").GetComponent<gridScript>();

    Vector3 corner = camera.ViewportToWorldPoint(new Vector3(0, 0));

    Vector3 size = camera.ViewportToWorldPoint(new Vector3(1, 1)) - corner;

    int columns = (int)Math.Round(size.x) + 1, rows = (int)Math.Round(size.y) + 1;

    char[,] view = new char[rows, columns];

    for (int row = 0; row < rows; row++)
        for (int column = 0; column < columns; column++)
        {
            int x = (int)Math.Round(corner.x + column), y = (int)Math.Round(corner.y + rows - 1 - row);

            bool inField = x >= 0 && x < 2 * grid.GetBaseX() && y >= 0 && y < 2 * grid.GetBaseY();

            view[row, column] = inField && grid.GetGridGold(new Vector3(x, y)) > 0 ? '.' : ' ';
        }

    foreach (SpriteRenderer sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
    {
        Vector3 position = sprite.transform.position;

        int column = (int)Math.Round(position.x - corner.x), row = rows - 1 - (int)Math.Round(position.y - corner.y);

        if (sprite.enabled && position.z > camera.transform.position.z && row >= 0 && row < rows && column >= 0 && column < columns)
            view[row, column] = sprite.name[0];
    }

    StringBuilder screen = new StringBuilder("\x1b[H");

    for (int row = 0; row < rows; row++)
    {
        for (int column = 0; column < columns; column++)
            screen.Append(' ').Append(view[row, column]);

        screen.Append("\x1b[K\n");
    }

    foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        if (text.enabled)
            screen.Append('\n').Append(text.text.Replace("\n", "\x1b[K\n")).Append("\x1b[K\n");

    Console.Write(screen.Append("\n  W: build / place the node   E: buy fuel / next spot   Esc: quit\x1b[J"));
}
