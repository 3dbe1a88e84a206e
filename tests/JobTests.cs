/*
 * Tests the mod against the stub campaign. The mod is loaded once, and each test object builds a
 * fresh campaign through Host.Campaign and sends commands through Host.Send, as the clan screen
 * would. Results are read back from the stub heroes. The stub puts every hero in the static
 * Hero.All, so earlier campaigns' heroes stay there, and Member takes the last hero with a given
 * name, which belongs to the current campaign. The tests cover the Harmony prefix on
 * ExecuteCommand, the load message, body swap, clan rebuilding, and refunds of focus and attribute
 * points.
 */
using System;
using System.IO;
using System.Linq;
using CreatNewClan;
using Example;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

// One class: the tests run one at a time on a single load of the mod, each on a new campaign.
public class JobTests
{
    static readonly MBSubModuleBase Module;
    readonly ClanMembersVM screen = Host.Campaign();

    /// <summary>
    /// The static constructor runs before the first test object exists, so the mod is loaded before
    /// the instance field calls Host.Campaign.
    /// </summary>
    static JobTests() => Module = Host.Load();

    static Hero Member(string name) => Hero.All.Last(h => h.FirstName == name);

    [Fact]
    public void LoadPatchesExecuteCommand() =>
        Assert.Contains(HarmonyLib.Harmony.GetPatchInfo(typeof(ViewModel).GetMethod("ExecuteCommand")).Prefixes, p => p.PatchMethod.DeclaringType == typeof(Patch));

    [Fact]
    public void LoadMessageShowsAtTheMainMenu()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // The stub's DisplayMessage writes to the console, so the message is caught in the
        // redirected output.
        Module.OnBeforeInitialModuleScreenSetAsRoot();
        Assert.Contains("CreatNewClan", output.ToString());
    }

    [Fact]
    public void BodySwapTakesOverAPartyLeader()
    {
        Host.Send(screen, "ExecuteBodySwap", "Rolf");
        Assert.Equal("Rolf", Hero.MainHero.FirstName);
        Assert.Same(Hero.MainHero, Hero.MainHero.Clan.Leader);
    }

    [Fact]
    public void BodySwapRefusesAMemberWithoutPartyAndAPrisoner()
    {
        // Fen has no party, and Rolf is now a prisoner, so both swaps must be refused and Ada
        // stays the main hero.
        Member("Rolf").ChangeState(Hero.CharacterStates.Prisoner);
        Host.Send(screen, "ExecuteBodySwap", "Fen");
        Host.Send(screen, "ExecuteBodySwap", "Rolf");
        Assert.Equal("Ada", Hero.MainHero.FirstName);
    }

    [Fact]
    public void RebuildClanGivesAWandererItsOwnClanInTheKingdom()
    {
        var kingdom = Hero.MainHero.Clan.Kingdom;
        Host.Send(screen, "RebuildClan", "Fen");
        var fen = Member("Fen");
        Assert.Equal(("Fen", fen, kingdom), (fen.Clan.Name, fen.Clan.Leader, fen.Clan.Kingdom));
        Assert.True(fen.IsPartyLeader);
        Assert.Null(fen.Spouse);
        Assert.DoesNotContain(screen.Members, m => m.GetHero() == fen);
    }

    [Fact]
    public void RebuildClanDetachesAChildOfThePlayerAndWedsItToTheNewLeader()
    {
        var player = Hero.MainHero;
        Host.Send(screen, "RebuildClan", "Ira");
        var ira = Member("Ira");
        Assert.DoesNotContain(ira, player.Children);
        Assert.DoesNotContain(ira, player.Spouse.Children);
        // Ira gets one new hero standing as both father and mother. That hero is dead and belongs
        // to Ira's new clan.
        Assert.Same(ira.Father, ira.Mother);
        Assert.Equal((Hero.CharacterStates.Dead, ira.Clan), (ira.Father.HeroState, ira.Father.Clan));
        Assert.Same(ira, ira.Spouse.Spouse);
        Assert.Same(ira.Spouse, ira.Clan.Leader);
    }

    [Fact]
    public void RebuildClanRefusesPrisonersPartyLeadersThePlayerItsSpouseAndParentAndTheYoung()
    {
        // Adding the player as Fen's child makes Fen a parent of the player. Each name then hits a
        // different refusal, so all seven heroes remain in the clan.
        Member("Fen").Children.Add(Hero.MainHero);
        foreach (var name in new[] { "Pia", "Rolf", "Ada", "Fen", "Bern", "Tom" })
            Host.Send(screen, "RebuildClan", name);
        screen.RefreshMembersList();
        Assert.Equal(7, screen.Members.Count);
    }

    [Fact]
    public void RefocusHeroRefundsOnlyPositiveFocus()
    {
        var developer = Hero.MainHero.HeroDeveloper;
        var skills = DefaultSkills.GetAllSkills().ToArray();
        (developer.Focuses[skills[0]], developer.Focuses[skills[1]], developer.Focuses[skills[2]]) = (3, -1, 2);
        Patch.RefocusHero(Hero.MainHero);
        Assert.Equal(5, developer.UnspentFocusPoints);
        Assert.Empty(developer.Focuses);
    }

    [Fact]
    public void ReAttHeroRefundsEveryAttribute()
    {
        // 4 + 2 = 6 points come back, and each attribute drops to 0.
        Hero.MainHero.SetAttributeValue(CharacterAttributesEnum.Vigor, 4);
        Hero.MainHero.SetAttributeValue(CharacterAttributesEnum.Intelligence, 2);
        Patch.ReAttHero(Hero.MainHero);
        Assert.Equal(6, Hero.MainHero.HeroDeveloper.UnspentAttributePoints);
        Assert.Equal(0, Hero.MainHero.GetAttributeValue(CharacterAttributesEnum.Intelligence));
    }
}
