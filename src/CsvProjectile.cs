/*
 * Data row describing a projectile: movement and hit enums, duration, and counts for scattering,
 * reflection, chain, charge and penetration, plus ids of linked scattering and area-effect rows.
 * It holds fields only and does no parsing or checking.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvProjectile : CsvBase
    {
        public int tid;
        public string name;
        public int GuidedType;
        public BulletMoveType move;
        public BulletHitType_NotUnit hit_not_unit;
        public BulletHitType_Unit hit_unit;
        public int duration;
        public int scattering_id;
        public int scattering_count;
        public int reflection_count;
        public int chain_count;
        public int charge_interval;
        public int charge_type;
        public BulletChargeResult chargeresult;

        public int radiusaddspeed;
        public int penetrate_count;
        public int rotation_speed;
        public int areaeffect_id;
        public int scale_adjust;
    }
}
