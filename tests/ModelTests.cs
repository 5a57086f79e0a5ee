using UnityEngine;
using Xunit;

public class ModelTests
{
    /// <summary>
    /// Builds a Knight with spine, hand_r and hand_l nodes. The sword attaches to hand_r. The cape
    /// names a node that does not exist, so it exercises the fallback to the model itself.
    /// </summary>
    private static Model MakeKnightPrefab(GameObject a_swordPrefab, GameObject a_capePrefab)
    {
        GameObject prefab = EngineLoop.CreatePrefab("Knight");
        GameObject spine = new GameObject("spine");
        spine.transform.SetParent(prefab.transform, false);
        GameObject hand = new GameObject("hand_r");
        hand.transform.SetParent(spine.transform, false);
        GameObject otherHand = new GameObject("hand_l");
        otherHand.transform.SetParent(spine.transform, false);

        Model model = prefab.AddComponent<Model>();
        Model.PrefabAttach sword = new Model.PrefabAttach { m_prefab = a_swordPrefab, m_attachTo = "hand_r" };
        Model.PrefabAttach cape = new Model.PrefabAttach { m_prefab = a_capePrefab, m_attachTo = "no_such_node" };
        TestEngine.Set(model, "m_prefabAttaches", new[] { sword, cape });
        return model;
    }

    [Fact]
    public void CreateGivesEachModelItsOwnPartsAtTheirAttachNodesOnTheOwnersLayer()
    {
        TestEngine.Fresh();
        GameObject swordPrefab = EngineLoop.CreatePrefab("Sword");
        GameObject capePrefab = EngineLoop.CreatePrefab("Cape");
        Model prefab = MakeKnightPrefab(swordPrefab, capePrefab);

        GameObject ownerA = new GameObject("knight A");
        // The two owners get different layers, so each part's layer shows which owner it was made
        // for.
        ownerA.layer = 9;
        GameObject ownerB = new GameObject("knight B");
        ownerB.layer = 10;

        // The same prefab is used twice. Each Create must copy the hierarchy, so the hands and
        // swords of a and b are distinct objects.
        Model a = Model.Create(prefab, ownerA.transform, ownerA.transform);
        Model b = Model.Create(prefab, ownerB.transform, ownerB.transform);

        Transform handA = a.FindAttachNode("hand_r");
        Transform handB = b.FindAttachNode("hand_r");
        Assert.NotSame(handA, handB);
        Assert.Equal(1, handA.childCount);
        Assert.Equal(1, handB.childCount);
        Assert.NotSame(handA.GetChild(0), handB.GetChild(0));
        Assert.StartsWith("Sword", handA.GetChild(0).name);
        Assert.Equal(9, handA.GetChild(0).gameObject.layer);
        Assert.Equal(10, handB.GetChild(0).gameObject.layer);

        // A part whose node is missing goes on the model itself.
        Assert.Same(a.transform, a.FindAttachNode("no_such_node"));
        Assert.Contains(a.transform.GetComponentsInChildren<Transform>(), t => t.parent == a.transform && t.name.StartsWith("Cape"));

        // The prefab itself is left without parts.
        Assert.Equal(0, prefab.FindAttachNode("hand_r").childCount);
    }

    [Fact]
    public void UpdateAccessoriesRemakesLostPartsAndFollowsMovedAttachNodes()
    {
        TestEngine.Fresh();
        // The cape entry has a null prefab here. The checks below look only at the hands.
        Model prefab = MakeKnightPrefab(EngineLoop.CreatePrefab("Sword"), null);
        GameObject owner = new GameObject("knight");
        Model model = Model.Create(prefab, owner.transform, owner.transform);

        Transform rightHand = model.FindAttachNode("hand_r");
        Transform leftHand = model.FindAttachNode("hand_l");
        Transform sword = rightHand.GetChild(0);

        // A breakable hands the right hand's attachments over to the left one.
        model.UpdateAttachNode(rightHand, leftHand);
        Assert.Same(leftHand, model.FindAttachNode("hand_r"));

        owner.layer = 12;
        model.UpdateAccessories(owner.transform);
        // The existing sword is reparented rather than remade. The owner's new layer is applied to
        // it.
        Assert.Same(leftHand, sword.parent);
        Assert.Equal(12, sword.gameObject.layer);

        // DestroyImmediate removes the sword now. A plain Destroy would wait for the end of the
        // frame, and the next call would still see the sword.
        Object.DestroyImmediate(sword.gameObject);
        model.UpdateAccessories(owner.transform);
        Assert.Equal(1, leftHand.childCount);
        Assert.StartsWith("Sword", leftHand.GetChild(0).name);
        // The lost sword is remade at the moved node, not at its original hand.
        Assert.Equal(0, rightHand.childCount);
    }
}
