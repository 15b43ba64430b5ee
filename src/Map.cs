/*
 * Gives every visualisation one shared interface, so a handler can drive an array of them alike.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    public virtual void InitialiseTexture()
    {
    }

    public virtual void AddHeat(bool bAdd, Tobii_GazePoint gp, int index)
    {      
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {

    }


}
