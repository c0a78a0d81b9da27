// Plays the engine's part: loads the two data files into TextAssets, starts RuntimeData as a
// scene load would, then steps a few frames of FlashImage.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

string data = Path.Combine(AppContext.BaseDirectory, "Data");

var game = new GameObject();
var runtime = game.AddComponent<RuntimeData>();
runtime.m_rawdata = new TextAsset(File.ReadAllText(Path.Combine(data, "rawdata.json")));
runtime.m_weixin = new TextAsset(File.ReadAllText(Path.Combine(data, "weixin.json")));
game.SendMessage("Awake");

Console.WriteLine($"money {RuntimeData.userData.usermain.money}, popularity {RuntimeData.userData.usermain.popular}, level {RuntimeData.userData.level}");

var image = game.AddComponent<Image>();
FlashImage.Attach(image);
Time.deltaTime = 0.25f;
for (int frame = 1; frame <= 10; frame++)
{
    game.SendMessage("Update");
    Console.WriteLine($"frame {frame}: alpha {image.color.a}");
}
