/*
 * Switches scene objects for each step of the vending sequence: swaps the cup, restores the
 * starting cup and card, hides the card, replaces the UI with the thank-you text and starts the
 * pouring sound. None of these private methods is called in this code, so renaming one breaks any
 * caller that looks it up by name.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public Transform oldCup;
    public Transform newCup;
    public Transform AllUIElements;
    public Transform ThankyouText;
    public Transform creditCard;
    public AudioSource CoffeePouringAudioSource;

    void Start()
    {

    }

    void Update()
    {

    }

    private void GrabCup()
    {
        oldCup.gameObject.SetActive(false);
        newCup.gameObject.SetActive(true);
    }

    private void SetupScene()
    {
        oldCup.gameObject.SetActive(true);
        newCup.gameObject.SetActive(false);
        creditCard.gameObject.SetActive(true);
    }

    private void HideCreditCard()
    {
        creditCard.gameObject.SetActive(false);
    }

    private void NextCustomer()
    {
        AllUIElements.gameObject.SetActive(false);
        ThankyouText.gameObject.SetActive(true);
    }
    
    private void PlayCoffeePouringSound()
    {
        CoffeePouringAudioSource.Play();
    }
}
