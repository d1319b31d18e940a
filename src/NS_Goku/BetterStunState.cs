/*
 * Extends the stock stun entity state so that the model animator held by the CharacterDirection
 * plays this model's stun pose on enter and returns to idle on exit.
 */
using EntityStates;
using UnityEngine;

namespace NS_Goku
{
    class BetterStunState : StunState
    {
        public override void OnEnter()
        {
            base.OnEnter();

            //Hack, Stun animation needs to get overridden
            if (base.characterDirection != null)
            {
                if (base.characterDirection.modelAnimator != null)
                {
                    // Layer 0 restarts the full-body stun clip at time 0, and layer 1 is reset to
                    // the upper idle clip so the upper layer does not keep its previous pose.
                    base.characterDirection.modelAnimator.Play("Stun", 0, 0f);
                    base.characterDirection.modelAnimator.Play("UpperIdle", 1, 0f);
                }
            }
            CharacterMainPlugin.DebugLog("Better Stun OnEnter!");
        }

        //Used for resetting animation
        public override void OnExit()
        {
            base.OnExit();

            if (base.characterDirection != null)
            {
                if (base.characterDirection.modelAnimator != null)
                {
                    base.characterDirection.modelAnimator.Play("Idle", 0, 0f);
                }
            }

        }

    }
}
