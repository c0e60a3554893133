/*
 * Switches the Windows Magnifier on with Win+Plus and off with Win+Esc as simulated key presses,
 * and records the expected state in CommonProperties.IsShowMagnifyingGlass. The flag is set
 * without checking whether the magnifier actually changed.
 */
using WindowsInput;
using WindowsInput.Native;

namespace ObtaFen.Net.Classes
{
    public static class MouseEvents
    {
        /// <summary>
        /// 拡大鏡をオンにする
        /// </summary>
        public static void ShowMagnifyingGlass()
        {
            var sim = new InputSimulator();

            // The LWIN key is held down while the second key is pressed.
            sim.Keyboard.ModifiedKeyStroke(new[] { VirtualKeyCode.LWIN }, VirtualKeyCode.OEM_PLUS);

            CommonProperties.IsShowMagnifyingGlass = true;
        }

        /// <summary>
        /// 拡大鏡をオフにする
        /// </summary>
        public static void CloseMagnifyingGlass()
        {
            var sim = new InputSimulator();

            sim.Keyboard.ModifiedKeyStroke(new[] { VirtualKeyCode.LWIN }, VirtualKeyCode.ESCAPE);

            CommonProperties.IsShowMagnifyingGlass = false;
        }
    }
}
