using InControl;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// Combat rules, each in a fight that the game has entered from the map of a saved run (its
/// level's managers up, combat effects on, level play): actors and their actions, targetables,
/// hits and combat effects, the AI's targets and a fight's poison (the end of a fight:
/// LevelOutTests). The combatants of a rule are built as their prefabs hold them, aside from the
/// fight, out of its sight.
/// </summary>
public class CombatTests
{
    // ------------------------------------------------------------------ scene building

    /// <summary>Where the combatants of a rule stand: far from the fight's player and skeleton.</summary>
    private static readonly Vector3 k_aside = new Vector3(100.0f, 0.0f, 0.0f);

    /// <summary>
    /// The room's fight of a saved run, taken up through GameState_Start and entered from its map
    /// into level play.
    /// </summary>
    private static CombatScene Fight()
    {
        CombatScene scene = new CombatScene();
        scene.BuildTable();
        scene.BuildSavedRun(100.0f);
        scene.EnterRoom();
        return scene;
    }

    /// <summary>
    /// A combatant as its prefab holds it, aside from the fight: targetable, health, controller
    /// with a model (its animator playing a_clips, see CombatScene.Controller), nav agent and
    /// actor, whose actions (see AddAction) go under its "Behaviour" child, highest priority first.
    /// Returned inactive, so that the caller can set more fields before it wakes.
    /// </summary>
    private static GameObject MakeCombatant(string a_name, TeamType a_team, float a_health, Vector3 a_position, bool a_ai = true, params string[] a_clips)
    {
        GameObject body = new GameObject(a_name);
        body.SetActive(false);
        body.transform.position = k_aside + a_position;

        Targetable targetable = body.AddComponent<Targetable>();
        TestEngine.Set(targetable, "m_initialTeam", a_team);

        Destroyable destroyable = body.AddComponent<Destroyable>();
        destroyable.MaxHealth = a_health;
        TestEngine.Set(destroyable, "m_onDestroyActivate", new Transform[0]);
        TestEngine.Set(destroyable, "m_onDestroyDeactivate", new Transform[0]);

        GameObject effects = new GameObject("Effects");
        effects.transform.SetParent(body.transform, false);
        EffectSet effectSet = effects.AddComponent<EffectSet>();

        GameObject model = new GameObject("Model");
        model.transform.SetParent(body.transform, false);
        model.AddComponent<Animator>().runtimeAnimatorController = CombatScene.Controller(a_clips);
        model.AddComponent<AnimatorProxy>();
        model.AddComponent<Model>();

        Controller controller = a_ai ? body.AddComponent<AIController>() : body.AddComponent<Controller>();
        TestEngine.Set(controller, "m_effectSet", effectSet);
        TestEngine.Set(controller, "m_animateDeath", false);

        body.AddComponent<NavMeshAgent>();

        body.AddComponent<Actor>();
        GameObject behaviour = new GameObject("Behaviour");
        behaviour.transform.SetParent(body.transform, false);
        return body;
    }

    private static Transform Child(GameObject a_body, string a_name)
    {
        foreach (Transform child in a_body.transform)
        {
            if (child.name == a_name)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>Adds an action under the body's "Behaviour" child, or under a behaviour tree prefab.</summary>
    private static T AddAction<T>(GameObject a_owner, params string[] a_stimuli) where T : Fentera.Action
    {
        GameObject node = new GameObject(typeof(T).Name);
        Transform behaviour = Child(a_owner, "Behaviour");
        node.transform.SetParent(behaviour != null ? behaviour : a_owner.transform, false);
        T action = node.AddComponent<T>();
        TestEngine.Set(action, "m_stimuli", a_stimuli);
        return action;
    }

    /// <summary>A combat effect under a_parent, as the prefabs of attacks and attributes hold them.</summary>
    private static T AddEffect<T>(Transform a_parent, CombatEffect.StatType a_stat, float a_amount) where T : CombatEffect
    {
        GameObject node = new GameObject(typeof(T).Name);
        node.transform.SetParent(a_parent, false);
        T effect = node.AddComponent<T>();
        TestEngine.Set(effect, "m_stat", a_stat);
        TestEngine.Set(effect, "m_amount", a_amount);
        return effect;
    }

    private static ActionDashAI AddDash(GameObject a_body, float a_damage, bool a_blockBreaker = false)
    {
        ActionDashAI dash = AddAction<ActionDashAI>(a_body);
        TestEngine.Set(dash, "m_distance", 1.0f);
        Transform effects = new GameObject("DashEffects").transform;
        effects.SetParent(dash.transform, false);
        TestEngine.Set(AddEffect<CombatEffectHit>(effects, CombatEffect.StatType.Health, -a_damage), "m_blockBreaker", a_blockBreaker);
        TestEngine.Set(dash, "m_effects", effects);
        return dash;
    }

    // ------------------------------------------------------------------ rules

    [Fact]
    public void ALethalHitRunsTheDeathActionOverTheHitReactionUntilTheBodyIsReanimated()
    {
        using (Fight())
        {
            GameObject ogre = MakeCombatant("ogre", TeamType.Enemy, 100.0f, Vector3.zero);
            ActionDashAI dash = AddDash(ogre, 30.0f);
            GameObject victim = MakeCombatant("victim", TeamType.Player, 50.0f, new Vector3(0.0f, 0.0f, 2.0f));
            victim.transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
            GameObject weapon = new GameObject("Weapon");
            weapon.transform.SetParent(victim.transform, false);
            GameObject corpse = new GameObject("Corpse");
            corpse.transform.SetParent(victim.transform, false);
            corpse.SetActive(false);
            Destroyable destroyable = victim.GetComponent<Destroyable>();
            TestEngine.Set(destroyable, "m_onDestroyDeactivate", new[] { weapon.transform });
            TestEngine.Set(destroyable, "m_onDestroyActivate", new[] { corpse.transform });
            ActionDead dead = AddAction<ActionDead>(victim, "StimulusDeath");
            TestEngine.Set(dead, "m_attachmentsToHide", new string[0]);
            ActionHit hitReaction = AddAction<ActionHit>(victim, "StimulusHit");
            MeshRenderer renderer = Child(victim, "Model").gameObject.AddComponent<MeshRenderer>();
            ogre.SetActive(true);
            victim.SetActive(true);
            EngineLoop.RunFrames(2);

            CombatEffect.Apply(dash, new CombatTarget(victim.GetComponent<Targetable>()), ogre.transform);
            CombatEffect.Apply(dash, new CombatTarget(victim.GetComponent<Targetable>()), ogre.transform);
            EngineLoop.RunFrame();
            Assert.True(destroyable.IsDead);
            Assert.True(dead.IsRunning);
            Assert.False(hitReaction.IsRunning);
            // The hit reaction never began: it would have turned the victim to the blow.
            Assert.True(Vector3.Dot(victim.transform.forward, Vector3.right) > 0.999f);
            Assert.False(weapon.activeSelf);
            Assert.True(corpse.activeSelf);
            Assert.False(victim.GetComponent<NavMeshAgent>().enabled);
            Assert.Null(victim.GetComponent<AIController>().Target);
            // Without a ragdoll the body fades out after a while.
            EngineLoop.RunFrames(120);
            Assert.True(renderer.enabled);
            EngineLoop.RunFrames(120);
            Assert.False(renderer.enabled);

            // In level play of a fight that is still on, the body is reanimated after its delay,
            // unless it may not be.
            int reanimated = 0;
            destroyable.OnReanimated += d => reanimated++;
            destroyable.CanReanimate = -1;
            destroyable.Reanimate(0.0f);
            EngineLoop.RunFrame();
            Assert.True(dead.IsRunning);

            destroyable.CanReanimate = 0;
            destroyable.Reanimate(0.5f);
            EngineLoop.RunFrames(20);
            Assert.True(dead.IsRunning);
            EngineLoop.RunFrames(20);
            Assert.False(dead.IsRunning);
            Assert.Equal(1, reanimated);
            Assert.Equal(50.0f, destroyable.CurrentHealth);
            Assert.True(weapon.activeSelf);
            Assert.False(corpse.activeSelf);
            Assert.True(victim.GetComponent<NavMeshAgent>().enabled);
            Assert.True(renderer.enabled);
            Assert.True(CombatScene.InState<GameState_Level_Play>());
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void TheActorRunsTheFirstActionThatCanBeginAndLetsAStimulusActionPlayOut()
    {
        using (Fight())
        {
            // The bandit's behaviour comes from a tree prefab, highest priority first.
            GameObject tree = EngineLoop.CreatePrefab("Bandit Tree");
            tree.AddComponent<BehaviourTree>();
            AddDash(tree, 10.0f);
            ActionModeBandit playersOnlyPrefab = AddAction<ActionModeBandit>(tree);
            GameObject condition = new GameObject("ConditionTeam");
            condition.transform.SetParent(playersOnlyPrefab.transform, false);
            TestEngine.Set(condition.AddComponent<ConditionTeam>(), "m_team", TeamType.Player);
            AddAction<ActionModeBandit>(tree);
            AddAction<ActionHit>(tree, "StimulusHit");
            GameObject bandit = MakeCombatant("bandit", TeamType.Enemy, 100.0f, Vector3.zero, true, "Hit:0.2");
            TestEngine.Set(bandit.GetComponent<Actor>(), "m_behaviourTreePrefab", tree.GetComponent<BehaviourTree>());
            GameObject player = MakeCombatant("player", TeamType.Player, 100.0f, new Vector3(0.0f, 0.0f, 2.0f));
            ActionDashAI playerDash = AddDash(player, 10.0f);
            player.GetComponent<AIController>().CanAttackTarget = false;
            bandit.SetActive(true);
            Fentera.Action[] actions = bandit.transform.GetComponentInChildren<BehaviourTree>().Actions;
            ActionDashAI dash = (ActionDashAI)actions[0];
            ActionModeBandit playersOnly = (ActionModeBandit)actions[1];
            ActionModeBandit mode = (ActionModeBandit)actions[2];
            ActionHit hitReaction = (ActionHit)actions[3];
            EngineLoop.RunFrames(3);

            // With nobody to dash at, and not on the player's team, the lowest action runs.
            Assert.True(mode.IsRunning);
            Assert.False(playersOnly.IsRunning);
            Assert.False(dash.IsRunning);

            // A target lets the dash begin; it takes over from the lower action and keeps running.
            player.SetActive(true);
            EngineLoop.RunFrames(3);
            Assert.True(dash.IsRunning);
            Assert.False(mode.IsRunning);

            // A hit starts the action that names it, which plays out although the dash, higher in
            // the tree, could begin.
            CombatEffect.Apply(playerDash, new CombatTarget(bandit.GetComponent<Targetable>()), player.transform);
            EngineLoop.RunFrames(6);
            Assert.True(hitReaction.IsRunning);
            Assert.False(dash.IsRunning);

            // Once its animation is over the actor chooses again.
            CombatScene.RunUntil(() => !hitReaction.IsRunning, 30, "the hit reaction plays out");
            EngineLoop.RunFrames(2);
            Assert.True(dash.IsRunning);
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void AnActionThatWaitsForItsActorToBeTargetedBeginsOnceItsTargetsAttackIsAimedAtIt()
    {
        using (Fight())
        {
            // The knight's guard runs only while the one it targets attacks the knight.
            GameObject knight = MakeCombatant("knight", TeamType.Player, 100.0f, new Vector3(0.0f, 0.0f, 3.0f));
            ActionModeBandit guard = AddAction<ActionModeBandit>(knight);
            new GameObject("ConditionTargeted").AddComponent<ConditionTargeted>().transform.SetParent(guard.transform, false);
            GameObject goblin = MakeCombatant("goblin", TeamType.Enemy, 100.0f, Vector3.zero);
            ActionDashAI dash = AddDash(goblin, 10.0f);
            goblin.GetComponent<AIController>().CanAttackTarget = false;
            knight.SetActive(true);
            goblin.SetActive(true);
            EngineLoop.RunFrames(3);
            Assert.Same(goblin.GetComponent<Targetable>(), knight.GetComponent<AIController>().Target);
            Assert.False(guard.IsRunning);

            // The goblin's dash at the knight starts the guard.
            goblin.GetComponent<AIController>().CanAttackTarget = true;
            EngineLoop.RunFrames(4);
            Assert.True(dash.IsRunning);
            Assert.Same(knight.GetComponent<Targetable>(), dash.Target);
            Assert.True(guard.IsRunning);
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void AnAITargetsTheNearestVisibleLivingEnemyInSightAndLetsGoWhenItMayNotAttack()
    {
        using (Fight())
        {
            GameObject goblin = MakeCombatant("goblin", TeamType.Enemy, 100.0f, Vector3.zero);
            ActionDashAI dash = AddDash(goblin, 10.0f);
            GameObject ally = MakeCombatant("ally", TeamType.Enemy, 100.0f, new Vector3(1.0f, 0.0f, 0.0f), false);
            GameObject hidden = MakeCombatant("hidden", TeamType.Player, 100.0f, new Vector3(2.0f, 0.0f, 0.0f), false);
            GameObject dead = MakeCombatant("dead", TeamType.Player, 100.0f, new Vector3(3.0f, 0.0f, 0.0f), false);
            GameObject near = MakeCombatant("near", TeamType.Player, 100.0f, new Vector3(5.0f, 0.0f, 0.0f), false);
            GameObject second = MakeCombatant("second", TeamType.Player, 100.0f, new Vector3(-10.0f, 0.0f, 0.0f), false);
            GameObject outOfSight = MakeCombatant("outOfSight", TeamType.Player, 100.0f, new Vector3(0.0f, 0.0f, 21.0f), false);
            TestEngine.Set(goblin.GetComponent<AIController>(), "m_sightRadius", 20.0f);
            foreach (GameObject body in new[] { ally, hidden, dead, near, second, outOfSight })
            {
                body.SetActive(true);
            }
            hidden.GetComponent<Targetable>().Hidden = true;
            EngineLoop.RunFrame();
            dead.GetComponent<Destroyable>().ForceKill(null);
            goblin.SetActive(true);
            EngineLoop.RunFrames(2);

            AIController ai = goblin.GetComponent<AIController>();
            Targetable self = goblin.GetComponent<Targetable>();
            Assert.True(self.IsAlly(ally.GetComponent<Targetable>()));
            Assert.False(self.CanAttack(ally.GetComponent<Targetable>()));
            Assert.False(self.CanAttack(hidden.GetComponent<Targetable>()));
            Assert.False(self.CanAttack(dead.GetComponent<Targetable>()));
            Assert.Same(near.GetComponent<Targetable>(), ai.Target);
            Assert.True(near.GetComponent<Targetable>().AITarget.AI.Contains(ai));

            near.GetComponent<Targetable>().Hidden = true;
            EngineLoop.RunFrame();
            Assert.Same(second.GetComponent<Targetable>(), ai.Target);
            Assert.False(near.GetComponent<Targetable>().AITarget.AI.Contains(ai));

            ai.CanAttackTarget = false;
            EngineLoop.RunFrame();
            Assert.Null(ai.Target);
            Assert.False(second.GetComponent<Targetable>().AITarget.AI.Contains(ai));

            // An enemy out of sight that the AI hurts becomes its target.
            ai.CanAttackTarget = true;
            second.GetComponent<Targetable>().Hidden = true;
            EngineLoop.RunFrame();
            Assert.Null(ai.Target);
            CombatEffect.Apply(dash, new CombatTarget(outOfSight.GetComponent<Targetable>()), goblin.transform);
            EngineLoop.RunFrame();
            Assert.Same(outOfSight.GetComponent<Targetable>(), ai.Target);
            CombatScene.AssertNoErrors();
        }
    }


    [Fact]
    public void ModifiersAndAttributesChangeTheStatsTheyNameAndRemovingAModifierTakesBackTheMaximumAndTheDrain()
    {
        using (Fight())
        {
            // The hero's modifier takes hold in level play.
            GameObject body = MakeCombatant("hero", TeamType.Player, 100.0f, Vector3.zero, false);
            GameObject modifiers = new GameObject("Modifiers");
            modifiers.transform.SetParent(body.transform, false);
            GameObject node = new GameObject("Modifier");
            node.transform.SetParent(modifiers.transform, false);
            Modifier modifier = node.AddComponent<Modifier>();
            AddEffect<CombatEffect>(node.transform, CombatEffect.StatType.Health, -30.0f);
            AddEffect<CombatEffect>(node.transform, CombatEffect.StatType.MaxHealth, 10.0f);
            AddEffect<CombatEffect>(node.transform, CombatEffect.StatType.WraithDrain, 2.0f);
            AddEffect<CombatEffect>(node.transform, CombatEffect.StatType.Health, 5.0f);
            // The attributes of one brute start before its health does, those of the other after.
            GameObject early = new GameObject("Attributes");
            early.AddComponent<AIAttributes>();
            AddEffect<CombatEffect>(early.transform, CombatEffect.StatType.MaxHealth, 50.0f);
            GameObject first = MakeCombatant("first", TeamType.Enemy, 100.0f, Vector3.zero);
            early.transform.SetParent(first.transform, false);
            GameObject second = MakeCombatant("second", TeamType.Enemy, 100.0f, Vector3.zero);
            GameObject late = new GameObject("Attributes");
            late.transform.SetParent(second.transform, false);
            late.AddComponent<AIAttributes>();
            AddEffect<CombatEffect>(late.transform, CombatEffect.StatType.MaxHealth, 50.0f);
            body.SetActive(true);
            first.SetActive(true);
            second.SetActive(true);
            EngineLoop.RunFrames(3);

            Destroyable destroyable = body.GetComponent<Destroyable>();
            Controller controller = body.GetComponent<Controller>();
            Assert.Equal(85.0f, destroyable.CurrentHealth);
            Assert.Equal(110.0f, destroyable.CurrentMaxHealth);
            Assert.Equal(2, controller.WraithDrain);
            foreach (GameObject brute in new[] { first, second })
            {
                Assert.Equal(150.0f, brute.GetComponent<Destroyable>().CurrentHealth);
                Assert.Equal(150.0f, brute.GetComponent<Destroyable>().CurrentMaxHealth);
            }

            modifier.Remove();
            Assert.Equal(85.0f, destroyable.CurrentHealth);
            Assert.Equal(100.0f, destroyable.CurrentMaxHealth);
            Assert.Equal(0, controller.WraithDrain);
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void AHeldBlockStopsABlockableHitFromTheFrontButNotFromBehindOrABlockBreaker()
    {
        using (Fight())
        {
            GameObject ogre = MakeCombatant("ogre", TeamType.Enemy, 100.0f, Vector3.zero);
            ActionDashAI dash = AddDash(ogre, 10.0f);
            ActionDashAI breaker = AddDash(ogre, 10.0f, true);
            ogre.SetActive(true);
            EngineLoop.RunFrames(2);
            PlayerController player = PlayerController.Instance;
            Destroyable health = player.GetComponent<Destroyable>();
            CombatTarget target = new CombatTarget(player.Targetable);
            ActionHit hitReaction = CombatScene.PlayerAction<ActionHit>();
            Transform blow = new GameObject("Blow").transform;

            // Once free to, the player blocks with the counter, which holds the block while it
            // plays: a blow from the front is stopped, and the player reacts to it as blocked.
            CombatScene.RunUntil(() => !hitReaction.IsRunning, 60, "the player is free to block");
            CombatScene.Click(Mouse.RightButton);
            Assert.True(player.Blocking);
            blow.position = player.transform.position + player.transform.forward * 2.0f;
            float before = health.CurrentHealth;
            CombatEffect.Apply(dash, target, blow);
            Assert.Equal(before, health.CurrentHealth);
            Assert.Same(dash.CombatEffects[0], player.LastHitBy.Effect);
            EngineLoop.RunFrame();
            Assert.True(hitReaction.IsRunning);
            Assert.True(player.Model.Animator.GetCurrentAnimatorStateInfo(0).IsName("HitBlocked"));

            // Not from behind, nor against a block breaker.
            CombatScene.RunUntil(() => !hitReaction.IsRunning, 60, "the player is free to block again");
            CombatScene.Click(Mouse.RightButton);
            Assert.True(player.Blocking);
            blow.position = player.transform.position - player.transform.forward * 2.0f;
            before = health.CurrentHealth;
            CombatEffect.Apply(dash, target, blow);
            Assert.Equal(before - 10.0f, health.CurrentHealth);
            blow.position = player.transform.position + player.transform.forward * 2.0f;
            CombatEffect.Apply(breaker, target, blow);
            Assert.Equal(before - 20.0f, health.CurrentHealth);
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void AMinotaurDashStrikesOnceEveryoneStandingInItsPath()
    {
        using (Fight())
        {
            GameObject minotaur = MakeCombatant("minotaur", TeamType.Enemy, 100.0f, Vector3.zero, true, "Dash:1");
            ActionDashMinotaur dash = AddAction<ActionDashMinotaur>(minotaur);
            Transform effects = new GameObject("DashEffects").transform;
            effects.SetParent(dash.transform, false);
            AddEffect<CombatEffectHit>(effects, CombatEffect.StatType.Health, -10.0f);
            TestEngine.Set(dash, "m_effects", effects);
            TestEngine.Set(dash, "m_environmentHitLight", AddEffect<CombatEffectHit>(dash.transform, CombatEffect.StatType.Health, 0.0f));
            TestEngine.Set(dash, "m_environmentHitHeavy", AddEffect<CombatEffectHit>(dash.transform, CombatEffect.StatType.Health, 0.0f));
            GameObject player = MakeCombatant("player", TeamType.Player, 100.0f, new Vector3(0.0f, 0.0f, 3.0f), false);
            GameObject ally = MakeCombatant("ally", TeamType.Enemy, 100.0f, new Vector3(0.5f, 0.0f, 1.5f), false);
            GameObject beside = MakeCombatant("beside", TeamType.Player, 100.0f, new Vector3(2.5f, 0.0f, 3.5f), false);
            GameObject above = MakeCombatant("above", TeamType.Player, 100.0f, new Vector3(0.0f, 3.0f, 4.0f), false);
            GameObject hidden = MakeCombatant("hidden", TeamType.Player, 100.0f, new Vector3(0.0f, 0.0f, 2.0f), false);
            GameObject behind = MakeCombatant("behind", TeamType.Player, 100.0f, new Vector3(0.0f, 0.0f, -3.5f), false);
            foreach (GameObject body in new[] { player, ally, beside, above, hidden, behind })
            {
                body.SetActive(true);
            }
            hidden.GetComponent<Targetable>().Hidden = true;
            minotaur.SetActive(true);

            EngineLoop.RunFrames(3);
            Assert.True(dash.IsRunning);
            EngineLoop.RunFrames(45);
            Assert.InRange(minotaur.transform.position.z, 4.99f, 5.01f);

            Assert.Equal(90.0f, player.GetComponent<Destroyable>().CurrentHealth);
            Assert.Equal(90.0f, ally.GetComponent<Destroyable>().CurrentHealth);
            foreach (GameObject body in new[] { beside, above, hidden, behind })
            {
                Assert.Equal(100.0f, body.GetComponent<Destroyable>().CurrentHealth);
            }
            Assert.Equal(100.0f, minotaur.GetComponent<Destroyable>().CurrentHealth);
            CombatScene.AssertNoErrors();
        }
    }

    /// <summary>
    /// The fight's stats count the poison stacks that blows give the player (and not those they
    /// give others), which go to the player once the fight is won.
    /// </summary>
    [Fact]
    public void ThePoisonPickedUpInAFightGoesToThePlayerOnceTheFightIsOver()
    {
        using (Fight())
        {
            GameObject ogre = MakeCombatant("ogre", TeamType.Enemy, 100.0f, Vector3.zero);
            ActionDashAI dash = AddDash(ogre, 10.0f);
            AddEffect<CombatEffect>(Child(dash.gameObject, "DashEffects"), CombatEffect.StatType.PoisonStacks, 1.0f);
            ogre.SetActive(true);
            EngineLoop.RunFrames(2);

            CombatEffect.Apply(dash, new CombatTarget(PlayerController.Instance.Targetable), ogre.transform);
            CombatEffect.Apply(dash, new CombatTarget(ogre.GetComponent<Targetable>()), ogre.transform);
            Assert.Equal(0, Player.Instance.Poison.Get());

            Destroyable skeleton = Object.FindObjectOfType<AI>().GetComponent<Destroyable>();
            ActionMelee attack = CombatScene.PlayerAction<ActionMelee>();
            while (!skeleton.IsDead)
            {
                CombatScene.Click(Mouse.LeftButton);
                CombatScene.RunUntil(() => !attack.IsRunning, 120, "the attack plays out");
            }
            CombatScene.RunUntil(() => CombatScene.InState<GameState_Map>(), 3000, "the game is back on the map");
            Assert.Equal(1, Player.Instance.Poison.Get());
            CombatScene.AssertNoErrors();
        }
    }

    /// <summary>
    /// A room whose card brings its skeletons in waves for a while: the fight is won once that
    /// time is up with every skeleton dead, although the wave that would replace them is still
    /// waiting to come.
    /// </summary>
    [Fact]
    public void ASurvivalFightIsWonWhenItsTimeRunsOutWithEveryEnemyDeadWhileTheNextWaveWaits()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildSavedRun(100.0f);
            // One skeleton at a time, each 4 s after the last died, for 7 s from the level-in.
            AISpawnerSurvival waves = SceneLoader.Add<AISpawnerSurvival>(SceneLoader.Prefab("SkeletonWaves"));
            AISpawner.Template template = new AISpawner.Template { Source = SceneLoader.Child(waves.gameObject, "Source").transform };
            AIRefLink link = new AIRefLink();
            link.Set(scene.Skeleton);
            SceneLoader.Set(template, "m_refLink", link);
            SceneLoader.Set(waves, "m_templates", new[] { template });
            SceneLoader.Set(waves, "m_goal", 1);
            SceneLoader.Set(waves, "m_delay", 4.0f);
            SceneLoader.Set(waves, "m_interval", 1.0f);
            SceneLoader.Set(waves, "m_duration", 7.0f);
            SceneLoader.Set(scene.Monster, "m_aiSpawner", waves);
            scene.EnterRoom();

            // The first skeleton falls at once; the time runs out before the next one comes.
            Object.FindObjectOfType<AI>().GetComponent<Destroyable>().ForceKill(null);
            CombatScene.RunUntil(() => CombatEncounter.Instance.IsComplete, 300, "the fight is over once its time is up");
            Assert.True(CombatEncounter.Instance.EncounterCompleteContext.Success);
            Assert.Single(Object.FindObjectsOfType<AI>());
            CombatScene.RunUntil(() => CombatScene.InState<GameState_Map>(), 3000, "the game is back on the map");
            CombatScene.AssertNoErrors();
        }
    }
}
