/*
 * Builds the male customisation model's asset sets in a bundle folder and checks two paths through
 * customisation. In the first, the model display applies the chosen colour and style, swaps heads
 * by origin, and keeps the heads it made. In the second, real input drives the challenge map's
 * customisation tab, and the chosen colour is checked in the profile and again after reloading it
 * in a new session. Sets refer to each other by "category:name" links that match the category and
 * name each was registered under, so a link and its registration must change together.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CustomisationTests
{
    /// <summary>
    /// Makes a prefab and adds T to it. The prefab goes back for registration in the folder, and
    /// the component goes out so the caller can set its fields.
    /// </summary>
    private static GameObject Asset<T>(string a_name, out T a_component) where T : Component
    {
        GameObject prefab = EngineLoop.CreatePrefab(a_name);
        a_component = prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>
    /// The customisation scene's male model: a rig with its animator and an armour tabard that
    /// takes the outfit colour, with the male look's sets in the bundle folder.
    /// </summary>
    private static CustomisationModel MakeModel(AssetBundleTests.BundleFolder a_folder, out MeshRenderer a_tabard, out Material[] a_colours, out Model[] a_heads)
    {
        // The two materials have no shader and are told apart only by identity. Colour value i
        // selects colours[i] through the link "player_colour:Colouri", so the test's colour 1
        // expects colours[1] on the tabard.
        a_colours = new[] { new Material((Shader)null) { name = "red" }, new Material((Shader)null) { name = "blue" } };
        string[] colourLinks = new string[2];
        for (int i = 0; i < 2; i++)
        {
            PlayerColourSet colourSet;
            a_folder.Register("player_colour", "Colour" + i, Asset("Colour" + i, out colourSet));
            TestEngine.Set(colourSet, "m_armorMaterial", a_colours[i]);
            colourLinks[i] = "player_colour:Colour" + i;
        }

        // Ethnicity set i uses head prefab i. The test expects heads[1] after choosing Asian and
        // heads[0] after African, so the order of these links follows the ethnicity values.
        a_heads = new Model[3];
        string[] ethnicityLinks = new string[3];
        for (int i = 0; i < 3; i++)
        {
            Asset("Head" + i, out a_heads[i]);
            PlayerEthnicitySet ethnicitySet;
            a_folder.Register("player_ethnicity", "Ethnicity" + i, Asset("Ethnicity" + i, out ethnicitySet));
            TestEngine.Set(ethnicitySet, "m_headModelPrefab", a_heads[i]);
            ethnicityLinks[i] = "player_ethnicity:Ethnicity" + i;
        }

        // The braids attach to the node named "head". The test expects them to be the helm skin
        // group's only renderer, parented to that node.
        GameObject hair = EngineLoop.CreatePrefab("Braids");
        hair.AddComponent<MeshRenderer>();
        PlayerStyleSet styleSet;
        a_folder.Register("player_style", "Style0", Asset("Style0", out styleSet));
        styleSet.m_playerStyles = new[] { new Model.PrefabAttach { m_prefab = hair, m_attachTo = "head" } };

        // The gender set ties the colour, ethnicity and style links together. The player's
        // customisation finds it through "player_gender_male:Male".
        PlayerGenderSet genderSet;
        a_folder.Register("player_gender_male", "Male", Asset("Male", out genderSet));
        TestEngine.Set(genderSet, "m_colourSets", colourLinks);
        TestEngine.Set(genderSet, "m_ethnicitySets", ethnicityLinks);
        TestEngine.Set(genderSet, "m_styleSets", new[] { "player_style:Style0" });

        PlayerCounterTests.MakePlayer(0, a_player =>
            TestEngine.Set(a_player.AddComponent<PlayerCustomisation>(), "m_maleGenderSet", "player_gender_male:Male"));

        // The root stays inactive until m_model is set, so its components wake with the rig
        // already linked.
        GameObject root = new GameObject("male model");
        root.SetActive(false);
        GameObject rig = new GameObject("rig");
        rig.transform.SetParent(root.transform, false);
        Model model = rig.AddComponent<Model>();
        rig.AddComponent<Animator>();
        rig.AddComponent<AnimatorProxy>();
        rig.AddComponent<PlayerSkin>();
        // This child is the attach node that the style's m_attachTo names.
        new GameObject("head").transform.SetParent(rig.transform, false);
        GameObject tabard = new GameObject("tabard");
        tabard.transform.SetParent(rig.transform, false);
        a_tabard = tabard.AddComponent<MeshRenderer>();
        // The tabard starts grey so a test can see the chosen colour material replace it.
        a_tabard.sharedMaterials = new[] { new Material((Shader)null) { name = "grey" } };
        tabard.AddComponent<PlayerColourTexture>();
        CustomisationModel customisationModel = root.AddComponent<CustomisationModel>();
        TestEngine.Set(customisationModel, "m_model", model);
        root.SetActive(true);
        return customisationModel;
    }

    /// <summary>
    /// The customisation's choices, as the customisation screen hands them to its model display
    /// (UpdateModels): the chosen look on the male model, its head swapped by origin and the heads
    /// made kept for a return.
    /// </summary>
    [Fact]
    public void TheModelDisplayShowsTheChosenLookAndSwapsTheHeadByOriginKeepingThoseMade()
    {
        // Each check starts from a fresh engine. The bundle folder lives only for the using block,
        // so the sets registered in it exist only there.
        TestEngine.Fresh();
        using (AssetBundleTests.BundleFolder folder = new AssetBundleTests.BundleFolder())
        {
            AssetBundleTests.StartManager();
            MeshRenderer tabard;
            Material[] colours;
            Model[] heads;
            CustomisationModel model = MakeModel(folder, out tabard, out colours, out heads);
            // Kept so the tabard can be put back to grey before the origin change. The colour then
            // showing again proves the swap reapplied every choice rather than leaving the old
            // material.
            Material grey = tabard.sharedMaterial;
            model.Init(PlayerGender.Male, PlayerEthnicity.African, null, new Inventory.Data());
            GameObject displayObject = new GameObject("display");
            displayObject.SetActive(false);
            CustomisedModelDisplay display = displayObject.AddComponent<CustomisedModelDisplay>();
            TestEngine.Set(display, "m_maleModel", model);
            TestEngine.Set(display, "m_femaleModel", new GameObject("female model").AddComponent<CustomisationModel>());
            displayObject.SetActive(true);

            // The defaults ask for Asian while Init chose African, so this first update already
            // swaps in heads[1]. Style 0 brings the braids and colour 1 brings colours[1].
            CustomisationValues values = new CustomisationValues();
            values.SetDefaults((int)PlayerGender.Male, (int)PlayerEthnicity.Asian);
            values.SetValue(CustomisationCard.CustomisationType.Style, 0);
            values.SetValue(CustomisationCard.CustomisationType.Colour, 1);
            display.UpdateModels(values);
            Assert.Same(model, display.CurrentModel);
            Assert.Same(colours[1], tabard.sharedMaterial);
            Model asianHead = FindHead(model, heads[1]);
            Assert.NotNull(asianHead);
            PlayerSkin skin = model.Model.GetComponent<PlayerSkin>();
            // Exactly one renderer shows the style was attached once.
            Assert.Single(skin.HelmSkinGroup.Renderers);
            Assert.StartsWith("Braids", skin.HelmSkinGroup.Renderers[0].name);
            Assert.Same(model.Model.FindAttachNode("head"), skin.HelmSkinGroup.Renderers[0].transform.parent);

            values.SetValue(CustomisationCard.CustomisationType.Colour, 0);
            display.UpdateModels(values);
            Assert.Same(colours[0], tabard.sharedMaterial);

            // A new origin swaps the head and applies every choice again.
            tabard.sharedMaterials = new[] { grey };
            // After the swap, colour 0 is back on a grey tabard, and the helm group still holds
            // one renderer, so the style is not attached twice.
            values.SetValue(CustomisationCard.CustomisationType.Origin, (int)PlayerEthnicity.African);
            display.UpdateModels(values);
            Assert.Same(colours[0], tabard.sharedMaterial);
            Assert.Single(skin.HelmSkinGroup.Renderers);
            Model africanHead = FindHead(model, heads[0]);
            Assert.True(africanHead.gameObject.activeSelf);
            Assert.False(asianHead.gameObject.activeSelf);
            Assert.Equal(PlayerEthnicity.African, model.Ethnicity);

            // Going back shows the head made before.
            values.SetValue(CustomisationCard.CustomisationType.Origin, (int)PlayerEthnicity.Asian);
            display.UpdateModels(values);
            // The same instance comes back, so heads are kept inactive on a swap rather than
            // destroyed.
            Assert.Same(asianHead, FindHead(model, heads[1]));
            Assert.True(asianHead.gameObject.activeSelf);
            Assert.False(africanHead.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// The challenge map's customisation tab takes the player through the wormhole to the
    /// customisation scene, where the colour chosen on its slot is kept in the profile (and saved),
    /// and back, the campfire card back on the map, to GameState_Start as the tab's completion
    /// leads.
    /// </summary>
    [Fact]
    public void AColourChosenFromTheChallengeMapsCustomisationTabIsKeptAndTheGameStartsAgain()
    {
        // Builds the table and a challenge map with a customisation tab, then plays through it
        // with key presses and a click as a user would.
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildChallengeMapCustomisation();
            UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
            // From the game's section, whose challenges' tabs are up, Down goes to the menu's
            // sections, onto the customisation's, which Return shows, its tab hovered.
            UIChallengeNavTab challengeTab = null;
            // The lambda keeps the tab it finds, so the wait ends only once the selection is on
            // that tab's group.
            CombatScene.RunUntil(() => (challengeTab = Object.FindObjectOfType<UIChallengeNavTab>()) != null && selection.SelectedGroup == challengeTab.Selectable.Group, 300, "the map's challenge tabs are up");
            // S counts as Down here, moving from the challenge tabs to the menu's grid of
            // sections.
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.S, p));
            Assert.Equal(UIChallengeMapMenu.Instance.GridSelectableGroup, selection.SelectedGroup);
            CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
            CombatScene.RunUntil(() => selection.SelectedGroup == scene.CustomisationTab.Selectable.Group, 300, "the customisation's tab is up");
            Assert.Same(scene.CustomisationTab.Selectable, selection.HoveredObject);
            CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
            CombatScene.RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Gender", 3000, "the customisation's slots are up");
            Assert.True(CombatScene.InState<GameState_Customisation>());
            // The slots stand in a row centred on their grid.
            Transform[] row = selection.HoveredObject.transform.parent.Cast<Transform>().Where(t => t.gameObject.activeSelf && !t.GetComponent<UISelectable>().IsFallthrough).ToArray();
            // In a row centred on its grid, the first and last slots sit at opposite x, for
            // example -1.5 and 1.5, which sum to 0 to three decimals. Hidden and fallthrough
            // entries are left out of the row.
            Assert.Equal(0f, row[0].localPosition.x + row[row.Length - 1].localPosition.x, 3);

            // The colour slot (the fourth), and its second card in the carousel.
            for (int i = 0; i < 3; i++)
            {
                // Three presses of D move from Gender, the first slot, to the fourth, Colour.
                CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
            }
            Assert.Equal("Colour", selection.HoveredObject.name);
            CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
            CombatScene.RunUntil(() => selection.SelectedGroup != null && selection.SelectedGroup.name == "Cards", 300, "the colours are dealt");
            // Two presses of D land on the second card. Hovering alone already sets the model's
            // colour value, which is checked before Return confirms it.
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
            Assert.Equal("colour1", selection.HoveredObject.name);
            CustomisationModel model = CustomisationManager.Instance.CustomModelDisplay.CurrentModel;
            Assert.Equal(1, model.CurrentValues.GetValue(CustomisationCard.CustomisationType.Colour));
            CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
            CombatScene.RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Colour", 300, "back to the slots");

            // Play (the nav bar's F3, clicked) ends the customisation.
            NavBarButton play = System.Array.Find(UI2D.Instance.PrimaryNavBar.GetComponentsInChildren<NavBarButton>(), b => b.name == "m_f3Button" && b.gameObject.activeInHierarchy);
            CardTableScene.PointAndClick(play);
            CombatScene.RunUntil(CombatScene.InState<GameState_Start>, 3000, "the game starts again");
            Assert.Equal(1, ProfileManager.Instance.Profile.CustomisationData.Colour);
            Assert.True(ProfileManager.Instance.Profile.CustomisationData.ColourSet);
            // Back on the map, only the campfire card remains.
            Assert.Equal(new[] { "campfire" }, ChallengeMap.Instance.ChallengeCardContainer.Cards.Select(c => c.CardData.Id));
            Fentera.Platform.IPlatform platform = Fentera.Platform.PlatformLocator.GetCurrentPlatform();
            // Waits for the profile save to finish before the session ends, so the next session
            // can read it.
            CardTableScene.RunUntil(() => !platform.PerformingAsyncIO);
        }

        // The next session reads the colour from the profile file.
        CardTableScene.NextSession();
        // A new profile manager in a new session must load the colour from the saved file, not
        // from memory.
        ProfileManager profiles = AdventureScene.Create<ProfileManager>("ProfileManager");
        profiles.LoadAsync();
        CardTableScene.RunUntil(() => profiles.IsProfileLoaded);
        profiles.LoadMostRecentSave();
        Assert.Equal(1, profiles.Profile.CustomisationData.Colour);
    }

    /// <summary>
    /// Returns the first model under the rig, inactive ones included, whose name starts with the
    /// prefab's name. It returns null if no such model has been made.
    /// </summary>
    private static Model FindHead(CustomisationModel a_model, Model a_prefab)
    {
        foreach (Model candidate in a_model.Model.GetComponentsInChildren<Model>(true))
        {
            if (candidate.name.StartsWith(a_prefab.name))
            {
                return candidate;
            }
        }
        return null;
    }
}
