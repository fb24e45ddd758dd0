/*
 * Callback type receiving a HealCalc and a list of ints, returning nothing.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public delegate void NotifyHealCalc(HealCalc calc, List<int> ps);
}
