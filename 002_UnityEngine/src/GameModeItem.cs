/*
 * Labels a scroller item by index, with 0 as the unlocked Duel mode and 1 as the locked Tournament
 * mode. It mirrors the button's interactable state into the Animator's Locked flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameModeItem : ZalnoviaScrollerItem
{
    [SerializeField] ZalnoviaTextPro m_customItemText;
    [SerializeField] Animator m_animator;
    [SerializeField] ZalnoviaButton m_button;

    protected override void OnIndexChanged(int index)
    {
        switch (index)
        {
            case 0:
                m_customItemText.text = "Duel";
                SetEnabled(true);
                break;
            case 1:
                m_customItemText.text = "Tournament";
                SetEnabled(false);
                break;
        }
    }

    protected override void OnEnable()
    {
        m_animator.SetBool("Locked", !m_button.interactable);
    }

    void SetEnabled(bool active)
    {
        m_button.interactable = active;

        // The Animator is only updated while the item is active. OnEnable reapplies Locked from
        // the button, so an item changed while hidden catches up when shown.
        if (gameObject.activeInHierarchy)
        {
            m_animator.SetBool("Locked", !active);
        }
    }
}
