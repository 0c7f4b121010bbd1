using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverTests
{
    [Fact]
    public void LastHeartShowsGameOverAndDestroysTheRest()
    {
        var canvas = new GameObject("Canvas");
        var heartPanel = new GameObject("HeartPanel");
        heartPanel.transform.SetParent(canvas.transform);
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        var health = heartPanel.AddComponent<HealthUI>();
        health.gameManager = manager;
        health.fullHeart = new Sprite();
        health.emptyHeart = new Sprite();
        health.hearts = new[] { heartPanel.AddComponent<Image>(), heartPanel.AddComponent<Image>(), heartPanel.AddComponent<Image>() };
        manager.heartPanel = heartPanel;
        manager.gameOverObject = new GameObject("GameOver");
        manager.restartButton = new GameObject("Restart");
        var player = new GameObject("Player") { tag = "Player" };
        Engine.Step(0.02f);

        health.TakeDamage(1);
        health.TakeDamage(1);
        Assert.True(player);
        health.TakeDamage(1);
        Engine.Step(0.02f);

        Assert.Same(health.emptyHeart, health.hearts[0].sprite);
        Assert.True(manager.gameOverObject.activeInHierarchy && manager.restartButton.activeInHierarchy);
        Assert.False(player);
        Assert.False(heartPanel);
        Assert.True(canvas && manager);
    }
}
