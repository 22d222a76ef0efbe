using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Object = UnityEngine.Object;

/// <summary>
/// The start: builds the small scene and runs the player loop for the seconds given (default 10),
/// printing the log as it goes and a closing line of the scene's state.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10;
        GameObject player = DemoScene.Build();
        PlayerLoop.Step(seconds);
        if (!player)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "After {0:0.0} s: the player died", Time.time));
            return;
        }
        CharLife life = player.GetComponent<CharLife>();
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "After {0:0.0} s: player at {1}, health {2}/{3}, stamina {4:0.00}, gold {5}, panel {6}, enemies {7}, NPCs {8}, cars {9}",
            Time.time, player.transform.position, life.CurrentHealth, life.MaxHealth,
            player.GetComponent<GTAThirdPersonCharacter>().staminaParam, AchievementsManager.CurrentGold,
            GTAUIManager.Instance.UIType, FightningController.Instance.Enemies.Count,
            Object.FindObjectsOfType<AICharacter>().Length, Object.FindObjectsOfType<CarLife>().Length));
    }
}
