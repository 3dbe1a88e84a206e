/*
 * Intercepts commands sent to the clan members screen through a Harmony prefix on
 * ViewModel.ExecuteCommand. A body swap hands player control to the selected hero and makes them
 * the leader of their clan. A clan rebuild fires an eligible member. If that member is the
 * player's child, it first detaches them from their parents. It then makes them the leader of a
 * new clan in the old clan's kingdom. Createnewclan builds that clan, a party at the player's
 * position and a generated wanderer companion who may become the owner's spouse.
 */
using System.Collections.Generic;
using System;
using TaleWorlds.Library;
using HarmonyLib;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ViewModelCollection.ClanManagement.Categories;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.ObjectSystem;

namespace CreatNewClan
{
    [HarmonyPatch(typeof(ViewModel), "ExecuteCommand")]
    public class Patch
    {
        /// <summary>
        /// Returning true lets the original ExecuteCommand run after this code, so these changes
        /// come before the game's own handling of the command.
        /// </summary>
        public static bool Prefix(ViewModel __instance, ref String commandName)
        {
            var screen = __instance as ClanMembersVM;
            if (commandName == "ExecuteBodySwap")
            {
                // The swap only happens for a party leader who is not a prisoner; otherwise this
                // prefix changes nothing.
                if (screen.CurrentSelectedMember.GetHero().IsPartyLeader && !screen.CurrentSelectedMember.GetHero().IsPrisoner)
                {
                    ChangePlayerCharacterAction.Apply(screen.CurrentSelectedMember.GetHero());
                    screen.CurrentSelectedMember.GetHero().Clan.SetLeader(screen.CurrentSelectedMember.GetHero());
                }
            }
            if (commandName == "RebuildClan")
            {
                // The hero must be free, must not lead a party and must not be the player, the
                // player's parent or the player's spouse. The hero must also be older than 19: an
                // age of 19.5 passes, but exactly 19 fails.
                if (!screen.CurrentSelectedMember.GetHero().IsPrisoner && !screen.CurrentSelectedMember.GetHero().IsPartyLeader && screen.CurrentSelectedMember.GetHero() != Hero.MainHero && 
                    !screen.CurrentSelectedMember.GetHero().Children.Contains(Hero.MainHero) && screen.CurrentSelectedMember.GetHero().Spouse != Hero.MainHero && screen.CurrentSelectedMember.GetHero().Age > 19f)
                {
                    Hero hero = screen.CurrentSelectedMember.GetHero();
                    // This is captured before the parent links are cleared, because afterwards
                    // Contains would be false. Createnewclan uses the flag to give the hero
                    // substitute parents.
                    bool isPlayerChild = Hero.MainHero.Children.Contains(hero);
                    if (isPlayerChild)
                    {
                        Hero father = hero.Father;
                        Hero mother = hero.Mother;
                        hero.Mother = null;
                        hero.Father = null;

                        // Removing the hero from both parents' child lists means the player's
                        // family no longer includes this hero.
                        father.Children.Remove(hero);
                        mother.Children.Remove(hero);
                    }
                    // The clan is read before firing, since firing takes the hero out of the old
                    // clan.
                    var oldClan = hero.Clan;
                    RemoveCompanionAction.ApplyByFire(screen.CurrentSelectedMember.GetHero().Clan, screen.CurrentSelectedMember.GetHero());
                    
                    screen.RefreshMembersList(); //先刷新人员名单,这样可以将原来的城主从名单中除去
                    RebuildClan(hero, Hero.MainHero.HomeSettlement, oldClan, isPlayerChild);
                    screen.RefreshMembersList(); //再刷新,这样才可应用改变的名单

                }
            }
            return true;
        }

        public static void RefocusHero(Hero hero)
        {
            int total = 0;
            foreach (SkillObject skill in DefaultSkills.GetAllSkills())
            {
                int focus = hero.HeroDeveloper.GetFocus(skill);
                if (focus > 0)
                {
                    total += focus;
                }
            }
            // For example, 2 focus in one skill and 3 in another give a total of 5. Those points
            // are added to unspent focus before ClearFocuses zeroes the skills. The clamp keeps
            // the refund within 0..999.
            hero.HeroDeveloper.UnspentFocusPoints += MBMath.ClampInt(total, 0, 999);
            hero.HeroDeveloper.ClearFocuses();
        }

        public static void ReAttHero(Hero hero)
        {
            int total = 0;
            // Walks every attribute from Vigor up to the NumCharacterAttributes end marker,
            // summing each value and then setting it to zero.
            for (CharacterAttributesEnum characterAttributesEnum = CharacterAttributesEnum.Vigor; characterAttributesEnum < CharacterAttributesEnum.NumCharacterAttributes; characterAttributesEnum++)
            {
                int attributeValue = hero.GetAttributeValue(characterAttributesEnum);
                total += attributeValue;
                hero.SetAttributeValue(characterAttributesEnum, 0);
            }
            hero.HeroDeveloper.UnspentAttributePoints += MBMath.ClampInt(total, 0, 999);
        }

        public static void RebuildClan(Hero hero, Settlement settlement, Clan oldClan, bool isPlayerChild)
        {
            Createnewclan(settlement, hero, oldClan, isPlayerChild);
        }

        /// <summary>
        /// RebuildClan discards the returned clan.
        /// </summary>
        public static Clan Createnewclan(Settlement settlement, Hero owner, Clan oldClan, bool isPlayerChild)
        {
            Clan clan = MBObjectManager.Instance.CreateObject<Clan>();
            
            Random rd = new Random();
            // Random.Next excludes its upper bound, so the value is 1..511. That value is passed
            // to CreateRandomClanBanner.
            var banner = rd.Next(1, 512); //for random banner
            // Both names are the owner's first name. The culture comes from the player, not from
            // the settlement.
            clan.InitializeClan(owner.FirstName, owner.FirstName, Hero.MainHero.Culture, Banner.CreateRandomClanBanner(banner));
            clan.SetLeader(owner);
            clan.InitialPosition = settlement.GatePosition;
            // The colours are copied from the map faction of the player's home settlement.
            clan.LabelColor = settlement.MapFaction.LabelColor;
            clan.Color = settlement.MapFaction.Color;
            clan.Color2 = settlement.MapFaction.Color2;
            AddCompanionAction.Apply(clan, owner);
            owner.Clan = clan;
            clan.SetLeader(owner);
            clan.Name = owner.FirstName;
            MobileParty mp = clan.CreateNewMobilePartyAtPosition(owner, Hero.MainHero.GetPosition().AsVec2);
            List<CharacterObject> list = new List<CharacterObject>();
            foreach (CharacterObject characterObject in CharacterObject.Templates)
            {
                if (characterObject.Occupation == Occupation.Wanderer && characterObject.Culture == settlement.Culture)
                {
                    list.Add(characterObject);
                }
            }
            // The companion is a 19-year-old hero made from a random wanderer template of the
            // settlement's culture. It is set as the party owner.
            mp.Party.Owner = HeroCreator.CreateSpecialHero(list[MBRandom.RandomInt(list.Count)], settlement, null, null, 19);
            Hero companion = mp.Party.Owner;
            // Passes the opposite of the owner's IsFemale flag, which suits the spouse pairing
            // further down.
            mp.Party.Owner.UpdatePlayerGender(!owner.IsFemale);
            mp.MemberRoster.AddToCounts(companion.CharacterObject, 1, false, 0, 0, true, -1);
            // The clamp keeps level 1 inside the Commander trait's allowed range.
            int traitLevel = MBMath.ClampInt(1, DefaultTraits.Commander.MinValue, DefaultTraits.Commander.MaxValue);
            companion.SetTraitLevel(DefaultTraits.Commander, traitLevel);
            companion.ChangeState(Hero.CharacterStates.Active);
            companion.Clan = clan;
            // Leadership briefly passes to the companion while the companion becomes party leader,
            // then returns to the owner. The owner takes over the party later.
            clan.SetLeader(mp.Party.Owner);
            mp.ChangePartyLeader(companion.CharacterObject, false);
            clan.SetLeader(owner);


            if (isPlayerChild)
            {
                // The substitute parent's age is truncated: an owner aged 24.6 gives 53. The
                // parent is made dead and set as both father and mother, so the hero keeps parent
                // links that do not point to the player.
                Hero parent = HeroCreator.CreateSpecialHero(list[MBRandom.RandomInt(list.Count)], settlement, null, null, (int)owner.Age + 29);
                parent.UpdatePlayerGender(false);
                parent.ChangeState(Hero.CharacterStates.Dead);
                owner.Father = parent;
                owner.Mother = parent;
                owner.Father.Clan = clan;
            }
            // oldClan was read before the firing, so the new clan joins the kingdom the hero left.
            clan.ClanJoinFaction(oldClan.Kingdom);
            mp.ChangePartyLeader(owner.CharacterObject, false);
            owner.ChangeState(Hero.CharacterStates.Active);
            // A non-wanderer owner, such as a family member, is married to the generated
            // companion, who then ends up as clan leader. Wanderer owners keep the leadership.
            if (owner.CharacterObject.Occupation != Occupation.Wanderer)
            {
                owner.Spouse = companion;
                companion.Spouse = owner;
                clan.SetLeader(companion);
            }

            return clan;
        }
    }
}
