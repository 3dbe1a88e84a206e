// Stand-in for the host game's API, which cannot run here: only the members that src/ calls, keeping
// the state that the jobs read back, and what a host needs to set a campaign up.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("example")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }
        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot() { }
    }
}

namespace TaleWorlds.Library
{
    public class ViewModel
    {
        // A button's command calls the view model's public method of that name, when it has one.
        public void ExecuteCommand(string commandName, object[] parameters) => GetType().GetMethod(commandName)?.Invoke(this, parameters);
    }

    public static class MBMath
    {
        public static int ClampInt(int value, int minValue, int maxValue) => Math.Clamp(value, minValue, maxValue);
    }

    public record struct Vec2(float x, float y);

    public record struct Vec3(float x, float y)
    {
        public Vec2 AsVec2 => new(x, y);
    }
}

namespace TaleWorlds.ObjectSystem
{
    public class MBObjectManager
    {
        public static readonly MBObjectManager Instance = new();
        public T CreateObject<T>() where T : new() => new T();
    }
}

namespace TaleWorlds.Core
{
    public class InformationMessage(string information)
    {
        public readonly string Information = information;
    }

    public static class InformationManager
    {
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }

    public class SkillObject { }

    public static class DefaultSkills
    {
        static readonly SkillObject[] All = { new(), new(), new() };
        public static IEnumerable<SkillObject> GetAllSkills() => All;
    }

    public enum CharacterAttributesEnum { Vigor, Control, Endurance, Cunning, Social, Intelligence, NumCharacterAttributes }

    public enum Occupation { Wanderer, Lord }

    public class Banner
    {
        /// <summary>
        /// The seed is ignored here and a plain banner is returned. The game builds a random clan
        /// banner from the seed.
        /// </summary>
        public static Banner CreateRandomClanBanner(int seed) => new();
    }

    public static class MBRandom
    {
        public static int RandomInt(int maxValue) => Random.Shared.Next(maxValue);
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class CultureObject { }

    public class Kingdom
    {
        public string Name;
        public uint LabelColor, Color, Color2;
    }

    public class Settlement
    {
        public Vec2 GatePosition;
        public Kingdom MapFaction;
        public CultureObject Culture;
    }

    public class CharacterObject
    {
        public static readonly List<CharacterObject> Templates = new();
        public string Name;
        public Occupation Occupation;
        public CultureObject Culture;
        public Hero HeroObject;
    }

    public class Hero
    {
        public enum CharacterStates { Active, Prisoner, Dead }
        public static readonly List<Hero> All = new();
        public static Hero MainHero;
        public string FirstName;
        public bool IsFemale;
        public float Age;
        public CharacterStates HeroState;
        public Hero Father, Mother, Spouse;
        public readonly List<Hero> Children = new();
        public Clan Clan;
        public Settlement CurrentSettlement, HomeSettlement;
        public CultureObject Culture;
        public CharacterObject CharacterObject;
        public MobileParty PartyBelongedTo;
        public readonly HeroDeveloper HeroDeveloper = new();
        readonly Dictionary<CharacterAttributesEnum, int> attributes = new();

        public Hero() => All.Add(this);
        public bool IsPrisoner => HeroState == CharacterStates.Prisoner;
        public bool IsPartyLeader => PartyBelongedTo?.LeaderHero == this;
        public int GetAttributeValue(CharacterAttributesEnum attribute) => attributes.GetValueOrDefault(attribute);
        public void SetAttributeValue(CharacterAttributesEnum attribute, int value) => attributes[attribute] = value;
        /// <summary>
        /// This stub ignores the level. In the game the hero's trait level is stored, so trait
        /// changes can't be checked here.
        /// </summary>
        public void SetTraitLevel(TraitObject trait, int value) { }
        public void ChangeState(CharacterStates state) => HeroState = state;
        public void UpdatePlayerGender(bool isFemale) => IsFemale = isFemale;
        public Vec3 GetPosition() => new(CurrentSettlement.GatePosition.x, CurrentSettlement.GatePosition.y);
    }

    public class HeroDeveloper
    {
        public readonly Dictionary<SkillObject, int> Focuses = new();
        public int UnspentFocusPoints, UnspentAttributePoints;
        public int GetFocus(SkillObject skill) => Focuses.GetValueOrDefault(skill);
        public void ClearFocuses() => Focuses.Clear();
    }

    public class TraitObject
    {
        public int MinValue, MaxValue;
    }

    public static class DefaultTraits
    {
        public static readonly TraitObject Commander = new() { MinValue = 0, MaxValue = 20 };
    }

    public static class HeroCreator
    {
        // A new hero of the template's kind and culture, born in that settlement.
        public static Hero CreateSpecialHero(CharacterObject template, Settlement bornSettlement, Clan faction, Clan supporterOfClan, int age)
        {
            var hero = new Hero { FirstName = template.Name, Age = age, Culture = template.Culture, Clan = faction, HomeSettlement = bornSettlement, CurrentSettlement = bornSettlement };
            hero.CharacterObject = new CharacterObject { Occupation = template.Occupation, Culture = template.Culture, HeroObject = hero };
            return hero;
        }
    }

    public class Clan
    {
        public string Name;
        public Hero Leader;
        public Kingdom Kingdom;
        public uint LabelColor, Color, Color2;
        public Vec2 InitialPosition;

        /// <summary>
        /// Only the name is kept. The informal name, culture and banner are dropped, unlike the
        /// game, which sets them on the clan.
        /// </summary>
        public void InitializeClan(string name, string informalName, CultureObject culture, Banner banner) => Name = name;

        public void SetLeader(Hero leader) => Leader = leader;
        public void ClanJoinFaction(Kingdom kingdom) => Kingdom = kingdom;

        public MobileParty CreateNewMobilePartyAtPosition(Hero leader, Vec2 position)
        {
            var party = new MobileParty { Position = position };
            party.ChangePartyLeader(leader.CharacterObject, false);
            return party;
        }
    }

    public class PartyBase
    {
        public Hero Owner;
    }

    public class TroopRoster
    {
        /// <summary>
        /// This adds nothing. In the game the roster's troop counts change.
        /// </summary>
        public void AddToCounts(CharacterObject character, int count, bool insertAtFront, int woundedCount, int xpChange, bool removeDepleted, int index) { }
    }

    public class MobileParty
    {
        public readonly PartyBase Party = new();
        public readonly TroopRoster MemberRoster = new();
        public Hero LeaderHero;
        public Vec2 Position;

        public void ChangePartyLeader(CharacterObject newLeader, bool goToSettlement)
        {
            LeaderHero = newLeader.HeroObject;
            LeaderHero.PartyBelongedTo = this;
        }
    }
}

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangePlayerCharacterAction
    {
        public static void Apply(Hero hero) => Hero.MainHero = hero;
    }

    public static class AddCompanionAction
    {
        public static void Apply(Clan clan, Hero companion) => companion.Clan = clan;
    }

    public static class RemoveCompanionAction
    {
        public static void ApplyByFire(Clan clan, Hero companion) => companion.Clan = null;
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories
{
    public class ClanLordItemVM(Hero hero) : ViewModel
    {
        public Hero GetHero() => hero;
    }

    public class ClanMembersVM : ViewModel
    {
        public List<ClanLordItemVM> Members;
        public ClanLordItemVM CurrentSelectedMember;

        public ClanMembersVM() => RefreshMembersList();
        // Lists the heroes of the player's clan.
        public void RefreshMembersList() => Members = Hero.All.Where(h => h.Clan == Hero.MainHero.Clan).Select(h => new ClanLordItemVM(h)).ToList();
    }
}
