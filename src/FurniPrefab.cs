/*
 * Holds one Renderer reference, assignable in the Inspector.
 */
using UnityEngine;

public class FurniPrefab : MonoBehaviour
{
    public Renderer myRenderer;
}
