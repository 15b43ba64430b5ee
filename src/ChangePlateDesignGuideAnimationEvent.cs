/*
 * Forwards animation event calls to the assigned HandleDesignGuideUI, so animation clips can
 * trigger its plate number change and alignment.
 */
using UnityEngine;

public class ChangePlateDesignGuideAnimationEvent : MonoBehaviour
{
    public HandleDesignGuideUI handleDesignGuideUI;

    public void ChangePlateNo()
    {
        handleDesignGuideUI.ChangePlateNo();
    }

    public void Align()
    {
        handleDesignGuideUI.Align();
    }
}
