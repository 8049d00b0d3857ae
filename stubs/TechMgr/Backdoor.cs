// Stand-in for the hardware-knob backdoor behind TechMgr.Backdoor: there is no knob, so both calls do nothing.
namespace TechMgr
{
    public static class Backdoor
    {
        public static void EnableKnob() { }
        public static void DisableKnob() { }
    }
}
