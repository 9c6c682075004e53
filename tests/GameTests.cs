using Xunit;
public class GameTests { [Fact] public void Nothing() { Scene.Build(); UnityEngine.Application.RunFrame(0.02f); } }
