/*
 * Handles the vending machine's gaze buttons; each public handler takes the ImageSequenceButton
 * that fired it. Coffee and tea work as a radio pair: choosing one shows its icon, sets the price,
 * enables payment and resets the other listed buttons. Milk and sugar show or hide their icons as
 * they toggle. Paying greys out every other child button, reveals the card and hands, and fires
 * the payment and camera animator triggers. Releasing pay enables the other buttons again.
 */
using UnityEngine;
using UnityEngine.UI;
using CoreComponents.Utilities;
using Tobii.Research;

public class CoffeeMachineUI : MonoBehaviour
{
    public ImageSequenceButton[] imgSeqBtns;
    public ImageSequenceButton paymentBtn;
    public Text price;
    public Transform Coffee;
    public Transform Tea;
    public Transform Milk;
    public Transform Sugar;
    public Animation PayWithCard;
    public Animator DollyCamAnimator;
    public Transform Torso;
    public Transform Hands;
    public Transform Card;

    private StreamEngineDevice _streamEngineDevice;
    
    void Start()
    {
        if(_streamEngineDevice == null)
        {
            _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
            
        }
    }

    void Update()
    {
        
    }

    public void OnCoffeeDown(ImageSequenceButton isb)
    {
        Coffee.gameObject.SetActive(true);
        Tea.gameObject.SetActive(false);
        paymentBtn.isEnabled = true;
        price.text = "€04:99";
        RadioOff(isb);
    }

    public void OnTeaDown(ImageSequenceButton isb)
    {
        Coffee.gameObject.SetActive(false);
        Tea.gameObject.SetActive(true);
        paymentBtn.isEnabled = true;
        price.text = "€02:49";
        RadioOff(isb);
    }

    public void OnMilkDown(ImageSequenceButton isb)
    {
        Milk.gameObject.SetActive(true);
    }

    public void OnSugarDown(ImageSequenceButton isb)
    {
        Sugar.gameObject.SetActive(true);
    }

    public void OnMilkUp(ImageSequenceButton isb)
    {
        Milk.gameObject.SetActive(false);
    }

    public void OnSugarUp(ImageSequenceButton isb)
    {
        Sugar.gameObject.SetActive(false);
    }

    public void OnPayDown(ImageSequenceButton isb)
    {
        //kind of turn off the other button
        ImageSequenceButton[] isbs = GetComponentsInChildren<ImageSequenceButton>();

        // GetComponentsInChildren skips inactive objects by default, so buttons under hidden
        // objects keep their state. Disabled buttons ignore gaze and draw at 0.1 alpha.
        for (int i = 0; i < isbs.Length; i++)
        {
            if (isbs[i] != isb)
            {
                isbs[i].isEnabled = false;
            }
        }

        PayWithCard.gameObject.SetActive(true);
        Torso.gameObject.SetActive(true);
        Hands.gameObject.SetActive(true);
        Card.gameObject.SetActive(true);
       
        // The trigger goes to the Animator on the same object as PayWithCard, not to the Animation
        // component itself. "MakePayment" and "Vend" must exist in the two animator controllers.
        PayWithCard.GetComponent<Animator>().SetTrigger("MakePayment");

        DollyCamAnimator.SetTrigger("Vend");
    }

    public void OnPayUp(ImageSequenceButton isb)
    {
        //kind of turn off the other button
        ImageSequenceButton[] isbs = GetComponentsInChildren<ImageSequenceButton>();

        for (int i = 0; i < isbs.Length; i++)
        {
            if (isbs[i] != isb)
            {
                isbs[i].isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Snaps every other listed button back to frame 0 and off without animating, so only the
    /// pressed one stays lit. Buttons that are not in imgSeqBtns are left alone.
    /// </summary>
    private void RadioOff(ImageSequenceButton isb)
    {
        for (int i = 0; i < imgSeqBtns.Length; i++)
        {
            if (imgSeqBtns[i] != isb)
            {
                imgSeqBtns[i].RadioOff();
            }
        }
    }
}
