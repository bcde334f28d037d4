using UnityEngine;
using Logger = DD.Logger;

public class ResultScreenBlock : MonoBehaviour
{
    
}
