// Stand-in for the hardware-knob backdoor behind TechMgr.Backdoor: only records the knob state.
namespace TechMgr
{
    public static class Backdoor
    {
        /// <summary>The knob state. Stand-in only.</summary>
        public static bool KnobEnabled { get; private set; }

        public static void EnableKnob() => KnobEnabled = true;
        public static void DisableKnob() => KnobEnabled = false;
    }
}
