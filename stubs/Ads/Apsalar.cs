// Stand-in for the Apsalar analytics SDK's component: src names it only as a field type (IntegrationApsalar.cs).
using UnityEngine;

public class Apsalar : MonoBehaviour
{
}
