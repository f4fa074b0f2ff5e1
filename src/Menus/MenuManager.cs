using UnityEngine;

public class MenuManager : MonoBehaviour
{
}
