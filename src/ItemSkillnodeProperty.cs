/*
 * Formats one skill-node property into label, value, unit and decay texts. The first SetInfo
 * overload takes a live property and passes its scaled value through ParameterCal, using the
 * summoned actor or the player as the source, before formatting it. The second takes a key with a
 * min and max, looks up the table row, and prints one value or a "min~max" span with no
 * ParameterCal step. Both apply show_scale first, then a unit-specific conversion, and both
 * truncate decimals through Floor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class ItemSkillnodeProperty : UIContent
    {
        [SerializeField] private Text Textname;
        [SerializeField] private Text TextValue;
        [SerializeField] private GameObject ObjDecay;
        [SerializeField] private Text TextDecay;
        [SerializeField] private GameObject InfinitySymbol;
        [SerializeField] private GameObject HintSymbolFront;
        [SerializeField] private GameObject HintSymbolTail;
        [SerializeField] private GameObject BasicValueObj;
        [SerializeField] private Text BasicValueText;
        [SerializeField] private Text UnitText;
        /// <summary>
        /// Hides the infinity, hint and basic-value objects first, so a reused row carries no
        /// symbols over from an earlier property.
        /// </summary>
        public void SetInfo(SkillNodeProperty property)
        {
            InfinitySymbol.SetActive(false);
            HintSymbolFront.SetActive(false);
            HintSymbolTail.SetActive(false);
            BasicValueObj.SetActive(false);

            Textname.text = property.csv.name;
            float value = property.value;
            string content = null;
            CsvSkillNodeProperty csv = property.csv;
            CsvSkillNode node = property.CsvSkillNode;
            // A positive show_scale multiplies and a negative one divides by its magnitude; for
            // example, -1000 turns 1500 into 1.5. Zero leaves the value unchanged.
            if (csv.show_scale > 0)
            {
                value *= csv.show_scale;
            }
            else if (csv.show_scale < 0)
            {
                value /= Math.Abs(csv.show_scale);//基础值并没有吃到词条加成
            }

            // basic keeps the scaled value from before ParameterCal; the percent, frequency and
            // interval cases convert it in step with value.
            float basic = value;
            if (property.SkillNode != null)
            {
                // When the node sits under a summon effect node, the summoned actor's data is the
                // calculation source. A node with no parent summon, or a property with no
                // SkillNode, uses the player.
                SummonEffectNode s = property.SkillNode.GetSkllNodeTypeInParents<SummonEffectNode>();
                if (s != null)
                {
                    value = ParameterCal.GetParameterValue(property.csv.id, value, node, s.SummonActorData, property.SkillNode);
                }
                else
                {
                    value = ParameterCal.GetParameterValue(property.csv.id, value,node, Player.GetPlayer(), property.SkillNode);
                }
            }
            else
            {
                value = ParameterCal.GetParameterValue(property.csv.id,value ,node, Player.GetPlayer(), property.SkillNode);
            }

            string suffix = csv.Suffix;
            switch (csv.frproperty_unit)
            {
                case EnumPropertyUnit.undefine:
                    // Percent values use a fixed-point format, which rounds rather than truncates.
                    // For example, 0.256 with precision 1 becomes "25.6" with a "%" suffix that
                    // replaces csv.Suffix.
                    if (csv.percent)
                    {
                        //谨慎使用"%"后缀 ，会破坏本地化
                        value *= 100;
                        basic *= 100;
                        content = value.ToString(string.Format("f{0}", csv.precision));
                        suffix = "%";
                    }
                    else if (value == 999)
                    {
                        // Content stays null here, so the value text is emptied and only the
                        // symbol shows.
                        InfinitySymbol.SetActive(true);
                    }
                    else
                    {
                        string s = string.Empty;
                        // The comparisons are strict, so exactly 1e6 prints unscaled. 2,500,000
                        // with precision 1 becomes 2.5 and then "2.5M".
                        if (value > 1e9)
                        {
                            value /= 1e9f;
                            s = "B";
                        }
                        else if (value > 1e6)
                        {
                            value /= 1e6f;
                            s = "M";
                        }
                        content = Floor(value, csv.precision) + s;
                    }
                    break;
                // Divides by 1000: 1500 becomes 1.5.
                case EnumPropertyUnit.frequency:
                    value /= 1e3f;
                    basic /= 1e3f;
                    content = Floor(value, csv.precision).ToString();
                    break;
                case EnumPropertyUnit.time:
                    content = Floor(value, csv.precision).ToString();
                    break;
                // Inverts the value, so 500 becomes 2. A zero value divides to infinity.
                case EnumPropertyUnit.Interval:
                    value = 1e3f / value;
                    basic = 1e3f / basic;
                    content = Floor(value, csv.precision).ToString();
                    break;
                default:
                    break;
            }
            TextValue.text = content;
            // The unit text is hidden when the suffix is null or empty.
            UnitText.gameObject.SetActive(!string.IsNullOrEmpty(suffix));
            UnitText.text = suffix;

            // The attenuation is a fraction shown times 100 as a whole number; 0.05 becomes "5".
            // Positive values get a localized prefix, and negative values keep their own minus
            // sign.
            float attenuation = ParameterCal.GetSkillNodeAttenuation(property.SkillNode, property.csv.id,Player.GetPlayer());
            ObjDecay?.SetActive(!(attenuation == 0));
            if (attenuation!=0&&TextDecay !=null)
            {
                attenuation *= 100;
                if (attenuation > 0)
                {
                    TextDecay.text = CsvLocalizeMiscExt.Localize("递增") + attenuation.ToString("0");
                }
                else
                {
                    TextDecay.text = attenuation.ToString("0");
                }
            }
            // Only the "damage_sum" property shows the hint symbols on both sides.
            if(property.csv.id== "damage_sum")
            {
                HintSymbolFront.SetActive(true);
                HintSymbolTail.SetActive(true);
            }
        }
        /// <summary>
        /// Truncates toward negative infinity at the given number of decimals: 3.456 with precision
        /// 2 becomes 345.6, then 345, then 3.45. Precision 0 or below is a plain floor.
        /// </summary>
        private float Floor(float v,int precision)
        {
            float value = v;
            int div = 1;
            for(int i =0;i < precision; i++)
            {
                div *= 10;
                value *= 10;
            }
            return (float)Mathf.Floor(value) / div;
        }
        /// <summary>
        /// Resets every optional object, including the unit text. When no row exists for the key,
        /// it logs and returns, leaving the name and value texts as they were.
        /// </summary>
        public void SetInfo(RangeInt range)
        {
            CsvSkillNodeProperty csv = CsvManager.Instance.GetCsvSkillNodeProperty(range.key);
            ObjDecay.SetActive(false);
            InfinitySymbol.SetActive(false);
            HintSymbolFront.SetActive(false);
            HintSymbolTail.SetActive(false);
            BasicValueObj.SetActive(false);
            UnitText.gameObject.SetActive(false);

            if (csv == null)
            {
                Debug.Log(range.key + " NodeProperty missing");
                return;
            }
            // When min equals max, only the first value is printed.
            bool singleValue = range.min == range.max;


            Textname.text = csv.name;

            string content = null;

            float lv1 = range.min;
            float lv2 = range.max;
            if (csv.show_scale > 0)
            {
                lv1 *= csv.show_scale;
                lv2 *= csv.show_scale;
            }
            else if (csv.show_scale < 0)
            {
                lv1 /= Math.Abs(csv.show_scale);
                lv2 /= Math.Abs(csv.show_scale);
            }

            // These are truncated before any unit conversion; the frequency and interval cases
            // recompute them after converting. The percent case formats the unrounded lv1 and lv2
            // instead.
            float lv1v = Floor(lv1, csv.precision);
            float lv2v = Floor(lv2, csv.precision);

            switch (csv.frproperty_unit)
            {
                case EnumPropertyUnit.undefine:
                    if (csv.percent)
                    {
                        //谨慎使用"%"后缀 ，会破坏本地化
                        lv1 *= 100;
                        lv2 *= 100;
                        // With precision 0, a range of 0.1 to 0.2 gives "10~20%".
                        content = singleValue ? lv1.ToString(string.Format("f{0}", csv.precision)) + "%" : lv1.ToString(string.Format("f{0}", csv.precision)) + "~" + lv2.ToString(string.Format("f{0}", csv.precision)) + "%";
                    }
                    else if (lv1 == 999)
                    {
                        // Only the minimum is checked against 999.
                        InfinitySymbol.SetActive(true);
                    }
                    else
                    {
                        content = singleValue ? lv1v.ToString() : string.Format("{0}~{1}", lv1v, lv2v);
                    }
                    break;
                case EnumPropertyUnit.frequency:
                    lv1 /= 1e3f;
                    lv2 /= 1e3f;
                    lv1v = Floor(lv1, csv.precision);
                    lv2v = Floor(lv2, csv.precision);
                    // The suffix goes into the value text itself, because the unit text stays
                    // hidden in this overload.
                    content = singleValue ? lv1v.ToString() + csv.Suffix : string.Format("{0}~{1}{2}", lv1v, lv2v, csv.Suffix);
                    break;
                case EnumPropertyUnit.time:
                    content = singleValue ? lv1v.ToString() + csv.Suffix : string.Format("{0}~{1}{2}", lv1v, lv2v, csv.Suffix);
                    break;
                case EnumPropertyUnit.Interval:
                    // Inverting reverses the order: min 500 and max 1000 print as "2~1".
                    lv1 = 1e3f / lv1;
                    lv2 = 1e3f / lv2;
                    lv1v = Floor(lv1, csv.precision);
                    lv2v = Floor(lv2, csv.precision);
                    content = singleValue ? lv1v.ToString() + csv.Suffix : string.Format("{0}~{1}{2}", lv1v, lv2v, csv.Suffix);
                    break;
                default:
                    break;
            }

            TextValue.text = content;
        }
    }
}
