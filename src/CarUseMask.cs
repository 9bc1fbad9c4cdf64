/*
 * Enables each option whose bit is set in mask: bit i controls options[i], so mask 5 shows options
 * 0 and 2. Update reapplies the mask whenever it changes, including in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarUseMask : MonoBehaviour
{
    public int mask;
    public Transform[] options;

    private int appliedMask;

    private void Start()
    {
        this.SetMask(this.mask);
    }
    
    private void Update()
    {
        if (this.appliedMask != this.mask)
        {
            this.SetMask(this.mask);
        }
    }
    
    public void SetMask(int maskValue)
    {
        this.mask = maskValue;
        this.appliedMask = maskValue;
        for (var i = 0; i < this.options.Length; i++)
        {
            if (this.options[i] != null)
            {
                this.options[i].gameObject.SetActiveRecursively(((this.appliedMask & (1 << i)) != 0));
            }
        }
    }
}
