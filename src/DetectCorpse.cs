/*
 * Stores the Target passed to Init for other code to read.
 */
using UnityEngine;

public class DetectCorpse : MonoBehaviour
{

    [HideInInspector]
    public Target character;

    public void Init(Target chr)
    {
        character = chr;
    }

}
