/*
 * Handles input while a mutation option has focus. Submit picks the mutation through the
 * MutationSelection on the state's GameObject. Cancel hands selection back to the owning
 * controller and pops this state.
 */
using UnityEngine.InputSystem;

public class BiomancerMutationInputState : PointerStateBase
{
    private          MutationSelection           mutationSelection;
    private readonly MutationSelectionController mutationSelectionController;

    /// <summary>
    /// MutationSelection is looked up once here, so the GameObject must already carry that
    /// component when the state is built.
    /// </summary>
    public BiomancerMutationInputState(UnityEngine.GameObject gameObject, MutationSelectionController mutationSelectionController) : base(gameObject)
    {
        mutationSelection = gameObject.GetComponent<MutationSelection>();
        this.mutationSelectionController = mutationSelectionController;
    }

    public override void Enter()
    {
        CursorOptions = new()
        {
            (InputManager.GetHotKeySprite(HotkeyType.Submit), "InputSelect"),
            (InputManager.GetHotKeySprite(HotkeyType.Cancel), "InputCancel")
        };

        base.Enter();
    }

    public override void Exit()
    {
        base.Exit();
    }

    public override bool ReceiveInput(InputAction inputAction)
    {
        if (inputAction == InputManager.PlayerControls.ShopActions.Cancel)
        {
            // Selection returns to the owner before the state leaves InputManager.
            mutationSelectionController.SelectOwner();
            InputManager.RemoveState(this);
            return true;
        }

        if (inputAction == InputManager.PlayerControls.ShopActions.Action)
        {
            // The state stays active after a pick, so later submits reach SelectMutation again.
            mutationSelection.SelectMutation();
            return true;
        }


        return false;
    }
}
