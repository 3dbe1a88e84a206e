// Does the host game's part: loads the mod as SubModule.xml names it, sets up a small campaign and
// sends each COMMAND MEMBER pair of arguments from the clan screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// Reads the first SubModule element of SubModule.xml beside the executable. It loads the
        /// assembly named by its DLLName value from the same folder and creates the class named by
        /// SubModuleClassType. It calls OnSubModuleLoad before returning the module, so the
        /// module's load work is done before any campaign exists. A missing element, an unknown
        /// type, or a type that does not derive from MBSubModuleBase makes this throw.
        /// </summary>
        public static MBSubModuleBase Load()
        {
            var subModule = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Descendants("SubModule").First();
            string Value(string name) => subModule.Element(name).Attribute("value").Value;
            var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, Value("DLLName")));
            var module = (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(Value("SubModuleClassType")));
            module.OnSubModuleLoad();
            return module;
        }

        // The player Ada in a clan of a kingdom, her spouse Bern, their children Ira (24) and Tom (12),
        // and the wanderers Fen (free), Rolf (leading a party) and Pia (a prisoner).
        public static ClanMembersVM Campaign()
        {
            var culture = new CultureObject();
            var home = new Settlement { GatePosition = new(10, 20), MapFaction = new Kingdom { Name = "Northmark" }, Culture = culture };
            var clan = new Clan { Name = "House of Ada", Kingdom = home.MapFaction };
            var lord = new CharacterObject { Occupation = Occupation.Lord, Culture = culture };
            var wanderer = new CharacterObject { Occupation = Occupation.Wanderer, Culture = culture, Name = "Sellsword" };
            CharacterObject.Templates.Add(wanderer);
            Hero Member(string name, int age, CharacterObject template)
            {
                // CreateSpecialHero names the hero after its template, so the name is set
                // afterwards. Every member is born in the same settlement and joins the same clan,
                // so all seven appear on the clan screen.
                var hero = HeroCreator.CreateSpecialHero(template, home, clan, null, age);
                hero.FirstName = name;
                return hero;
            }
            var player = Member("Ada", 45, lord);
            var spouse = Member("Bern", 47, lord);
            // The main hero must be set before the screen is built, because the screen lists the
            // heroes whose clan equals the main hero's clan.
            ChangePlayerCharacterAction.Apply(player);
            clan.SetLeader(player);
            player.IsFemale = true;
            player.Spouse = spouse;
            spouse.Spouse = player;
            // Each child gets both parents, and both parents' Children lists get the child, so the
            // link can be followed from either side.
            foreach (var (name, age) in new[] { ("Ira", 24), ("Tom", 12) })
            {
                var child = Member(name, age, lord);
                child.Mother = player;
                child.Father = spouse;
                player.Children.Add(child);
                spouse.Children.Add(child);
            }
            Member("Fen", 30, wanderer);
            // Rolf leads the new party, which makes him a party leader. Fen stays without a party.
            clan.CreateNewMobilePartyAtPosition(Member("Rolf", 35, wanderer), home.GatePosition);
            Member("Pia", 28, wanderer).ChangeState(Hero.CharacterStates.Prisoner);
            // Built last, because the screen's constructor lists the clan only once. Heroes added
            // later do not show until RefreshMembersList runs.
            return new ClanMembersVM();
        }

        // Selects the member and sends the command as the clan screen's button does.
        public static bool Send(ClanMembersVM screen, string command, string member)
        {
            // Matches the first member with that first name. With no match, the selection becomes
            // null and no command is sent.
            screen.CurrentSelectedMember = screen.Members.FirstOrDefault(m => m.GetHero().FirstName == member);
            if (screen.CurrentSelectedMember == null)
                return false;
            // The command is sent with no arguments. In the stub, a name with no matching public
            // method on the screen does nothing, yet this still returns true.
            screen.ExecuteCommand(command, new object[0]);
            return true;
        }

        /// <summary>
        /// Prints the screen's member list as it is stored, without refreshing it. It then prints
        /// every hero ever created, with their clan, leader, kingdom, spouse, parents and state.
        /// </summary>
        static void Print(ClanMembersVM screen)
        {
            Console.WriteLine($"Player {Hero.MainHero.FirstName}; clan screen: {string.Join(", ", screen.Members.Select(m => m.GetHero().FirstName))}");
            foreach (var h in Hero.All)
                Console.WriteLine($"  {h.FirstName}: clan {h.Clan?.Name}, leader {h.Clan?.Leader.FirstName}, {h.Clan?.Kingdom?.Name}; spouse {h.Spouse?.FirstName}; parents {h.Father?.FirstName} {h.Mother?.FirstName}; {h.HeroState}");
        }

        static void Main(string[] args)
        {
            // The main-menu hook runs before the campaign is set up, in the same order as in the
            // game.
            Load().OnBeforeInitialModuleScreenSetAsRoot();
            var screen = Campaign();
            Print(screen);
            // Arguments are read in pairs of command and member. An odd last argument is ignored,
            // so "RebuildClan Fen ExecuteBodySwap" runs one command only.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                Console.WriteLine($"{args[i]} {args[i + 1]}:");
                if (Send(screen, args[i], args[i + 1]))
                    Print(screen);
                else
                    Console.WriteLine($"  {args[i + 1]} is not on the clan screen");
            }
        }
    }
}
