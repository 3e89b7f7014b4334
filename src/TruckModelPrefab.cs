/*
 * Holds a truck model's renderer for Truck.SetupTruckModel after instantiation.
 */
using UnityEngine;

public class TruckModelPrefab : MonoBehaviour
{
    public Renderer truckRenderer;
}
