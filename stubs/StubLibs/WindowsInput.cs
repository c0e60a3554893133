/*
 * Stand-in for the NuGet package "InputSimulator" (namespaces WindowsInput, WindowsInput.Native),
 * which no registry here serves. MouseEvents sends Win+Plus / Win+Esc to the Windows Magnifier
 * through it; there is no such host on this OS, so the key strokes are accepted and do nothing.
 * Only the members the program calls are declared.
 */
using System.Collections.Generic;
using WindowsInput.Native;

namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        ESCAPE = 0x1B,
        LWIN = 0x5B,
        OEM_PLUS = 0xBB,
    }
}

namespace WindowsInput
{
    public interface IKeyboardSimulator
    {
        IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, VirtualKeyCode keyCode);
    }

    public class InputSimulator
    {
        public IKeyboardSimulator Keyboard { get; } = new KeyboardSimulator();

        private sealed class KeyboardSimulator : IKeyboardSimulator
        {
            // 拡大鏡のないOSでは送り先がないため何もしない
            public IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, VirtualKeyCode keyCode) => this;
        }
    }
}
