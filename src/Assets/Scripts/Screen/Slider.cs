/*
 * Scroll bar whose optional numbers sprite shows the value in tenths, for example Value 0.35
 * selects frame 3.
 */
using UnityEngine;

public class Slider : ScrollBar
{
    [SerializeField] private Sprite m_spriteNumbers;

    protected override void UpdateKnobPosition()
    {
        base.UpdateKnobPosition();

        if (m_spriteNumbers != null)
        {
            m_spriteNumbers.frame = (int)(this.Value * 10);
        }
    }
}
