// The start: does the Unity player's part for the scripts in src/.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Debug.Log("player: " + Application.productName);
        return 0;
    }
}
