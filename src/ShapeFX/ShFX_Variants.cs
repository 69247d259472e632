/*
 * Empty component that can be added once per object and requires a ParticleSystem.
 */
using UnityEngine;


namespace ShapeFX
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ParticleSystem))]
    public class ShFX_Variants : MonoBehaviour { }
}
