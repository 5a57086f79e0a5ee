using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// String links resolved through the string libraries as the game reads them: the creature type
/// names that CreatureTypeStringLibrary hands to the LocalisationManager, in the language the
/// LanguageManager has current, and the global library with the challenges' libraries.
/// </summary>
public class StringLibraryTests
{
    /// <summary>
    /// An entry as the loader fills it: its key and translations, language code and text by turns.
    /// </summary>
    private static StringLibraryEntry Entry(string a_key, params string[] a_translations)
    {
        StringLibraryEntry entry = new StringLibraryEntry(a_key);
        List<StringLibraryEntry.Translation> translations = new List<StringLibraryEntry.Translation>();
        // The arguments come in language and text pairs, so their count must be even.
        for (int i = 0; i < a_translations.Length; i += 2)
        {
            translations.Add(new StringLibraryEntry.Translation { Language = a_translations[i], Text = a_translations[i + 1] });
        }
        TestEngine.Set(entry, "m_translations", translations);
        return entry;
    }

    private static T Library<T>(string a_name, List<StringLibrary> a_nested, params StringLibraryEntry[] a_entries) where T : StringLibrary
    {
        GameObject gameObject = new GameObject(a_name);
        // The object is inactive while the fields are set, so the library has them when it wakes
        // on activation.
        gameObject.SetActive(false);
        T library = gameObject.AddComponent<T>();
        TestEngine.Set(library, "m_entries", new List<StringLibraryEntry>(a_entries));
        TestEngine.Set(library, "m_nestedLibraries", a_nested);
        gameObject.SetActive(true);
        return library;
    }

    [Fact]
    public void AStringLinkReadsItsKeyInTheCurrentLanguageThroughTheNestedLibraries()
    {
        TestEngine.Fresh();
        LanguageManager language = new GameObject("LanguageManager").AddComponent<LanguageManager>();
        LocalisationManager localisation = new GameObject("LocalisationManager").AddComponent<LocalisationManager>();
        GlobalStringLibrary global = Library<GlobalStringLibrary>("Global", new List<StringLibrary>(),
            Entry("CREATURE_NORSE", "en", "Norse", "fr", "Nordiques"),
            Entry("CREATURE_OGRE", "en", "Ogre"));

        GameObject creatures = new GameObject("Creatures");
        // Both libraries are added before the object is activated, so each finds its fields set
        // when it wakes.
        creatures.SetActive(false);
        LocalStringLibrary local = creatures.AddComponent<LocalStringLibrary>();
        TestEngine.Set(local, "m_entries", new List<StringLibraryEntry> { Entry("CREATURE_EMPIRE", "en", "Empire", "fr", "Empire (fr)") });
        TestEngine.Set(local, "m_nestedLibraries", new List<StringLibrary> { global });
        CreatureTypeStringLibrary creatureNames = creatures.AddComponent<CreatureTypeStringLibrary>();
        TestEngine.Set(creatureNames, "m_empire", new StringLink("CREATURE_EMPIRE"));
        TestEngine.Set(creatureNames, "m_norse", new StringLink("CREATURE_NORSE"));
        TestEngine.Set(creatureNames, "m_ogre", new StringLink("CREATURE_OGRE"));
        // No library holds this key. It shows the fallback to the key itself.
        TestEngine.Set(creatureNames, "m_mage", new StringLink("CREATURE_MAGE"));
        creatures.SetActive(true);
        EngineLoop.RunFrame();

        // Empire is found in the local library, Norse through the nested global one.
        Assert.Equal("Empire", localisation.LocaliseParameter(CreatureType.Empire, null));
        Assert.Equal("Norse", localisation.LocaliseParameter(CreatureType.Norse, null));

        // The language change applies to the next lookup, with no frame in between.
        language.CurrentLanguage = "fr";
        Assert.Equal("Empire (fr)", localisation.LocaliseParameter(CreatureType.Empire, null));
        Assert.Equal("Nordiques", localisation.LocaliseParameter(CreatureType.Norse, null));
        // No French text: the default language's.
        Assert.Equal("Ogre", localisation.LocaliseParameter(CreatureType.Ogre, null));
        // No library holds the key: the key shows.
        Assert.Equal("CREATURE_MAGE", localisation.LocaliseParameter(CreatureType.Mage, null));
    }

    [Fact]
    public void AKeyIsLookedForInTheLibraryThenItsNestedOnesInOrderEachOnce()
    {
        TestEngine.Fresh();
        StringLibrary first = Library<LocalStringLibrary>("First", new List<StringLibrary>(), Entry("TITLE", "en", "first"), Entry("ONLY_FIRST", "en", "only first"));
        StringLibrary second = Library<LocalStringLibrary>("Second", new List<StringLibrary>(), Entry("TITLE", "en", "second"), Entry("ONLY_SECOND", "en", "only second"));
        // Owner searches its own entries first, then first, then second. Its own ONLY_FIRST
        // shadows the one in first.
        StringLibrary owner = Library<LocalStringLibrary>("Owner", new List<StringLibrary> { first, second }, Entry("OWN", "en", "own"), Entry("ONLY_FIRST", "en", "owner's"));
        // Libraries that nest each other (a card's library and an encounter's, say).
        first.AddNestedLibrary(owner);

        Assert.Equal("owner's", new StringLink("ONLY_FIRST").GetValue(owner));
        // TITLE is in both nested libraries. The earlier one in the list wins.
        Assert.Equal("first", new StringLink("TITLE").GetValue(owner));
        Assert.Equal("only second", new StringLink("ONLY_SECOND").GetValue(owner));
        // A key that no library holds returns the key itself, even though first and owner nest
        // each other.
        Assert.Equal("NOWHERE", new StringLink("NOWHERE").GetValue(owner));
        Assert.Same(second, StringLibrary.GetEntryInfoByKey("ONLY_SECOND", owner).Library);
        // The search from first reaches owner and its other nested libraries. It still ends, with
        // null, despite the loop between first and owner.
        Assert.Null(StringLibrary.GetEntryInfoByKey("NOWHERE", first));

        // A task nests a library for its run and takes it out again, as DisplayCardsTask does.
        StringLibrary ui = Library<LocalStringLibrary>("UI", new List<StringLibrary>(), Entry("CONFIRM", "en", "Confirm"));
        // A library added to a nested one is read through the owner too.
        second.AddNestedLibrary(ui);
        Assert.Equal("Confirm", new StringLink("CONFIRM").GetValue(owner));
        // After removal the key falls back to itself again.
        second.RemoveNestedLibtrary(ui);
        Assert.Equal("CONFIRM", new StringLink("CONFIRM").GetValue(owner));
    }

    [Fact]
    public void TheGlobalLibraryAlsoReadsTheChallengeLibrariesLoadedAfterIt()
    {
        TestEngine.Fresh();
        GlobalStringLibrary global = Library<GlobalStringLibrary>("Global", new List<StringLibrary>(), Entry("FOOD", "en", "Food"));
        // The global library sets itself as Instance when it wakes.
        Assert.Same(global, GlobalStringLibrary.Instance);
        AssetManager assets = new GameObject("AssetManager").AddComponent<AssetManager>();
        // Before any challenge library is added, the key is unresolved.
        Assert.Equal("CHALLENGE_NAME", new StringLink("CHALLENGE_NAME").GetValue(global));

        GameObject challengeObject = new GameObject("challenge_strings");
        challengeObject.SetActive(false);
        ChallengeStringLibrary challenge = challengeObject.AddComponent<ChallengeStringLibrary>();
        TestEngine.Set(challenge, "m_assetGuid", "guid-1");
        TestEngine.Set(challenge, "m_entries", new List<StringLibraryEntry> { Entry("CHALLENGE_NAME", "en", "The Deep") });
        challengeObject.SetActive(true);
        // This is added after the global library was built. The next lookup through global still
        // reads it.
        assets.ChallengeStringLibraries.Add(challenge);

        Assert.Equal("The Deep", new StringLink("CHALLENGE_NAME").GetValue(global));
        // The global library's own entries are still found.
        Assert.Equal("Food", new StringLink("FOOD").GetValue(global));
    }
}
