/*
 * Runs a console walking game from a JSON file: it asks for a file name, reads the width, height,
 * start position with energy, goal position and plan rows, then redraws the plan and status and
 * moves the player on arrow keys. Each accepted move costs one unit of energy and stays within
 * 1..width and 1..height. Reaching the goal ends the program; running out of energy, pressing End
 * or any exception jumps back to the restart label, which reads a file again.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Pac_Man
{
    class Program
    {
        static void Main()
        {
        // Every jump to this label re-enters the try block, so all game state is rebuilt from a
        // newly chosen file.
        restart:
            try
            {
                Console.Clear();
                Console.WriteLine("Zadej jméno souboru s příponou, a soubor dej do složky \\PAC Man\\Pac Man\\Bin\\debug, když budete chtít načíst v průběhu hry jiný soubor klikněte na klávesu END, pohybuje se kurzorovými šipkami ");
                string path = Console.ReadLine();
                string text = File.ReadAllText(path);
                JObject json = JObject.Parse(text);
                JToken sirka = json["SIRKA"];
                JToken vyska = json["VYSKA"];
                JToken start = json["START"];
                JToken x = start["X"];
                JToken y = start["Y"];
                JToken cil = json["CIL"];
                JToken cilx = cil["X"];
                JToken cily = cil["Y"];
                // Energy is read from inside the START object, next to the start coordinates, not
                // from the top level.
                JToken energie = start["E"];
                JToken plan = json["PLAN"];

                int X = Convert.ToInt32(x);
                int Y = Convert.ToInt32(y);
                int E = Convert.ToInt32(energie);
                // The plan must hold at least VYSKA rows; indexing past its end throws and is
                // caught below.
                string[] vysl = new string[Convert.ToInt32(vyska)];
                for (int i = 0; i < Convert.ToInt32(vyska); i++)
                {
                    // Commas become "||" and each V becomes a space, so a row "AV,B" is shown as
                    // "A ||B".
                    vysl[i] = Convert.ToString(plan[i]).Replace(",", "||").Replace("V", " ");
                }

                Console.Clear();
                while (true)
                {
                    for (int i = 0; i < Convert.ToInt32(vyska); i++)
                    {
                        Console.Write(vysl[i]);
                        Console.WriteLine();
                    }
                    Console.WriteLine("Pac Man je na souřadnicíh X: " + X + " Y: " + Y);
                    Console.WriteLine("Souřadnice cíle jsou: X: " + Convert.ToInt32(cilx) + " Y: " + Convert.ToInt32(cily));
                    Console.WriteLine("Stav energie je : " + E);

                    // Passing true keeps the pressed key from being echoed into the drawn plan.
                    var key = Console.ReadKey(true);
                    switch (key.Key)
                    {
                        case ConsoleKey.UpArrow:
                            // Coordinates start at 1, so from Y = 1 the up key is ignored; a
                            // blocked move leaves position and energy unchanged and the loop still
                            // redraws.
                            if (Y - 1 < 1 || E < 1)
                            {
                                break;
                            }
                            Y = Y - 1;
                            E--;
                            break;

                        case ConsoleKey.DownArrow:
                            // The bound is inclusive: with VYSKA 5, Y may reach 5 but a move to 6
                            // is refused.
                            if (Y + 1 > Convert.ToInt32(vyska) || E < 1)
                            {
                                break;
                            }
                            Y = Y + 1;
                            E--;
                            break;

                        case ConsoleKey.RightArrow:
                            // X may reach SIRKA itself, matching the inclusive vertical bound.
                            if (X + 1 > Convert.ToInt32(sirka) || E < 1)
                            {
                                break;
                            }
                            X = X + 1;
                            E--;
                            break;

                        case ConsoleKey.LeftArrow:
                            if (X - 1 < 1 || E < 1)
                            {
                                break;
                            }
                            X = X - 1;
                            E--;
                            break;

                        case ConsoleKey.End:
                            // The game restarts from the top, which asks for a new file name.
                            goto restart;
                    }
                    // This check runs after every key, including ignored ones, so if the start
                    // equals the goal the first key press wins.
                    if (X == Convert.ToInt32(cilx) && Y == Convert.ToInt32(cily))
                    {
                        Console.Clear();
                        Console.WriteLine("VYHRÁL JSI !");
                        Console.ReadLine();
                        return;
                    }
                    // This runs after the goal check, so spending the last energy unit on the goal
                    // square counts as a win.
                    if (E < 1)
                    {
                        Console.Clear();
                        Console.WriteLine("Prohrál jsi, po stisku klávesy to zkus znovu ! ");
                        Console.ReadLine();
                        goto restart;
                    }

                    // Clearing here lets the next pass draw a fresh frame.
                    Console.Clear();
                }
            }
            catch (Exception)
            {
                // Any failure lands here and starts over from the top. This covers a missing file,
                // bad JSON, a missing key or a non-numeric value.
                Console.Clear();
                // After the message, Enter is needed before the file prompt appears again.
                Console.WriteLine("CHYBA !, po stisku klávesy Enter, vyber soubor bez chyby !");
                Console.ReadLine();
                goto restart;
            }
        }
    }
}
