/*
 * Tests levelling heroes with synergy tokens. A left drag of a token stack gives a hero as many
 * tokens as it takes to reach its next level. A right drag gives one token, and tokens only go to
 * a hero that has the synergy. The fast level-up key, used through keyboard navigation, spends the
 * pooled tokens the hero needs, starting with the least shared synergy, or gives what there is
 * when the pool falls short.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Shop
{
    public class LevelTests : ShopTest
    {
        private ShopTokenDisplay TokenDisplay(string synergy) => Shop.TokenPanel.GetTokenDisplay(Synergy(synergy));

        /// <summary>
        /// The player switches to the keyboard, navigates to the party slot and presses the sell key (fast level-up).
        /// </summary>
        private void FastLevelUp(PartyHero slot)
        {
            // The arrow key press moves input to the keyboard before the slot is selected.
            Keyboard.current[Key.RightArrow].Press();
            Keyboard.current[Key.RightArrow].Release();
            EventSystem.current.SetSelectedGameObject(slot.gameObject);
            // One frame lets the selection register before the sell action is pressed.
            Engine.RunFrames(1);
            InputManager.PlayerControls.ShopActions.Sell.Press();
            InputManager.PlayerControls.ShopActions.Sell.Release();
            Engine.RunFrames(2);
        }

        // Job 26: a token stack is dragged onto a hero, then the fast level-up key spends the rest of a level.
        [Fact]
        public void TokensDraggedOntoAHeroAndTheFastLevelUpKeyRaiseItsLevel()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            GiveTokens(Synergy("tough"), 3);
            Engine.RunFrames(1);

            // Dragging all three tough tokens gives the archer 3 at level 1, leaving none in the
            // pool.
            Drag(TokenDisplay("tough"), Shop.Party[0]);
            Assert.Equal((1, 3), (archer.Level, archer.Tokens));
            Assert.Equal(0, Tokens(Synergy("tough")));

            GiveTokens(Synergy("hothands"), 2);
            // Traced: 3 held plus the 2 hothands reach level 2, with 0 tokens left, so level 1 to
            // 2 costs 5 tokens.
            FastLevelUp(Shop.Party[0]);

            Assert.Equal((2, 0), (archer.Level, archer.Tokens));
            Assert.Equal(0, Tokens(Synergy("hothands")));
            // At level 2 the hero's second item slot is unlocked.
            Assert.False(Shop.Party[0].heroItems.GetItems()[1].Locked);
            AssertClean();
        }

        [Fact]
        public void TokensGoOnlyToTheirSynergyOneByRightDragAndNoFurtherThanTheNextLevel()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            GiveTokens(Synergy("deep"), 2);
            GiveTokens(Synergy("hothands"), 7);
            Engine.RunFrames(1);

            // The archer lacks the deep synergy, so nothing moves and both tokens stay.
            Drag(TokenDisplay("deep"), Shop.Party[0]);
            Assert.Equal(0, archer.Tokens);
            Assert.Equal(2, Tokens(Synergy("deep")));

            Drag(TokenDisplay("hothands"), Shop.Party[0], PointerEventData.InputButton.Right);
            Assert.Equal(1, archer.Tokens);

            // Traced: 7 hothands, minus 1 by the right drag, minus the 4 still needed for level 2,
            // leaves 2.
            Drag(TokenDisplay("hothands"), Shop.Party[0]);
            Assert.Equal((2, 0), (archer.Level, archer.Tokens));
            Assert.Equal(2, Tokens(Synergy("hothands")));

            archer.Level = 3;
            // Level 3 takes no tokens, so the pool stays at 2.
            Drag(TokenDisplay("hothands"), Shop.Party[0]);
            Assert.Equal(2, Tokens(Synergy("hothands")));
        }

        [Fact]
        public void FastLevelUpSpendsTheLeastSharedTokensFirstOrWhatItHas()
        {
            OpenShop();
            HeroDataRework archer = Recruit("archer", 0);
            // With the captain in the party, hothands, which is spent first, is expected to be the
            // less shared of the two synergies.
            Recruit("captain", 1);
            GiveTokens(Synergy("tough"), 5);
            GiveTokens(Synergy("hothands"), 4);

            // Traced: all 4 hothands plus 1 of the 5 tough tokens make the 5 needed, leaving 4
            // tough.
            FastLevelUp(Shop.Party[0]);
            Assert.Equal((2, 0), (archer.Level, archer.Tokens));
            Assert.Equal((0, 4), (Tokens(Synergy("hothands")), Tokens(Synergy("tough"))));

            // The 4 remaining tough tokens are not enough for level 3, yet all of them are given,
            // leaving the archer at level 2 with 4 tokens.
            FastLevelUp(Shop.Party[0]);
            Assert.Equal((2, 4), (archer.Level, archer.Tokens));
            Assert.Equal(0, Tokens(Synergy("tough")));
        }
    }
}
