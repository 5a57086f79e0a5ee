using UnityEngine;
using Xunit;

public class FloatingTextTests
{
    private static FloatingText TextPrefab(string a_name)
    {
        FloatingText text = SceneLoader.Add<FloatingText>(SceneLoader.Prefab(a_name));
        SceneLoader.Set(text, "m_label", SceneLoader.Add<UILabel>(text.gameObject, "Label"));
        return text;
    }

    [Fact]
    public void ATextOfACategoryWithAPrefabRisesFadesAndRemovesItself()
    {
        TestEngine.Fresh();
        FloatingTextManager manager = SceneLoader.Add<FloatingTextManager>(SceneLoader.Root("FloatingText"));
        manager.transform.position = new Vector3(10f, 0f, 0f);
        FloatingTextManager.CategoryPrefab health = new FloatingTextManager.CategoryPrefab { Category = FloatingText.Category.HealthStat, Prefab = TextPrefab("Health") };
        FloatingTextManager.CategoryPrefab gold = new FloatingTextManager.CategoryPrefab { Category = FloatingText.Category.GoldStat, Prefab = TextPrefab("Gold") };
        SceneLoader.Set(manager, "m_prefabs", new[] { health, gold });
        SceneLoader.Load();

        Assert.Null(FloatingTextManager.Instance.Create(FloatingText.Category.FameStat, Vector3.zero, false));
        FloatingText local = FloatingTextManager.Instance.Create(FloatingText.Category.HealthStat, new Vector3(1f, 0f, 0f), true);
        Assert.Equal(new Vector3(11f, 0f, 0f), local.transform.position);

        FloatingText text = FloatingTextManager.Instance.Create(FloatingText.Category.GoldStat, new Vector3(1f, 2f, 0f), false);
        Assert.StartsWith("Gold", text.name);
        UILabel label = text.GetComponentInChildren<UILabel>();

        EngineLoop.RunFrames(45);
        Assert.InRange(label.alpha, 0.45f, 0.55f);
        Assert.InRange(text.transform.position.y, 2.09f, 2.11f);
        EngineLoop.RunFrames(50);
        Assert.True(text == null);
        Assert.True(local == null);
    }
}
