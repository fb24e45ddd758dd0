/*
 * A single HP icon that shows one of three child objects: empty HP, HP or shell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class PlayerHPUnit : UIContent
    {
        public enum UnitType
        {
            EmptyHP,
            HP,
            Shell
        }
        [SerializeField] private GameObject EmptyHP;
        [SerializeField] private GameObject HP;
        [SerializeField] private GameObject Shell;
        private UnitType m_type = UnitType.HP;
        /// <summary>
        /// Exactly one of the three objects stays active for any defined type.
        /// </summary>
        public void SetUnitType(UnitType type)
        {
            m_type = type;
            EmptyHP.SetActive(type == UnitType.EmptyHP);
            HP.SetActive(type == UnitType.HP);
            Shell.SetActive(type == UnitType.Shell);
        }
    }
}
