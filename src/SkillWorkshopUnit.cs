/*
 * Empty abstract UIContent base shared by the workshop's slot and line units.
 */
using UnityEngine;
using static UnityEngine.ParticleSystem;

namespace Dradavio
{
    public abstract class SkillWorkshopUnit : UIContent
    {

    }
}
