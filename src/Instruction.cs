/*
 * Opens the "Instruction" screen through Utils.ShowScreen when showInstruction is called.
 */
using UnityEngine;

public class Instruction : MonoBehaviour
{
    public void showInstruction()
    {
        Utils.ShowScreen("Instruction");
    }
}
