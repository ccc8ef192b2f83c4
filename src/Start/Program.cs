/*
 * Builds the game scene, then echoes and runs each line read from standard input until input ends
 * or Player.QuitRequested is set, and finally broadcasts OnApplicationQuit.
 */
using System;
using UnityEngine;

/// <summary>
/// 启动：搭建场景并运行游戏循环（无Unity时代替Unity播放器），从标准输入读取命令
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        GameScene.Build();
        var console = new GameConsole(Console.Out);
        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            console.Execute(line);
        }
        Player.Broadcast("OnApplicationQuit");
    }
}
