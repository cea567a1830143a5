/*
 * Steers the king with simulated Input System keys and mouse, and checks that the hero follows its
 * formation slot one unit to the king's right, turning with him. It covers forward movement, the
 * tank scheme that turns with mouse buttons, and the PC scheme that faces the cursor, switched
 * through InputTypeManager. The finally block releases the shared devices, so a failed assertion
 * cannot leave input held for later tests.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Xunit;

namespace Tests.Combat
{
    public class SteeringTests : CombatTest
    {
        [Fact]
        public void PlayerSteersTheKingAndTheHeroesKeepTheirFormation()
        {
            // An empty wave list keeps enemies off the field.
            Stage(Zone.Stage1, 0, new TextAsset[0]);
            EnterZone();
            SetParty(100, Game.Assets.DefaultHeroes[0]);
            StartFight(CombatDifficulties.Normal1);
            Engine.RunFrames(2);
            Transform king = KingController.Instance.transform;
            Transform hero = Units(1).Find(u => u.transform != king).transform;
            ButtonControl w = Keyboard.current[Key.W], turn = Mouse.current.leftButton;

            try
            {
                w.Press();
                Engine.RunSeconds(1);
                // One second of W moves the king about 2 units straight up, with x staying near 0.
                Assert.InRange(king.position.y, 1.5f, 2.5f);
                Assert.InRange(king.position.x, -0.01f, 0.01f);
                w.Release();
                Engine.RunSeconds(1);
                // The hero's slot is one unit to the king's right.
                Assert.InRange(Vector3.Distance(hero.position, king.position + Vector3.right), 0f, 0.3f);

                // The tank scheme, picked in the settings, turns the king with the mouse buttons; the formation turns along.
                InputTypeManager.Instance.NextInput();
                turn.Press();
                Engine.RunSeconds(0.2f);
                turn.Release();
                // Holding the button for 0.2 s turns the king about 54 degrees, allowing 50 to 58.
                Assert.InRange(king.eulerAngles.z, 50f, 58f);
                Engine.RunSeconds(1);
                // The slot is the right-hand offset rotated by 54 degrees about z, the middle of
                // the accepted turn.
                Vector3 slot = king.position + Quaternion.Euler(0, 0, 54f) * Vector3.right;
                Assert.InRange(Vector3.Distance(hero.position, slot), 0f, 0.3f);

                // The PC scheme turns the king toward the mouse.
                InputTypeManager.Instance.PrevInput();
                // Putting the cursor 3 units below the king should turn him to face down, which is
                // 270 degrees about z.
                Mouse.current.position.Set((Vector2)Scene.Camera.WorldToScreenPoint(king.position + Vector3.down * 3));
                Engine.RunSeconds(1);
                Assert.InRange(king.eulerAngles.z, 269f, 271f);
            }
            finally
            {
                w.Release();
                turn.Release();
                Mouse.current.position.Set(Vector2.zero);
            }
        }
    }
}
