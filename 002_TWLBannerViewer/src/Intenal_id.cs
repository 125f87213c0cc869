/*
 * Holds two text boxes, one for the DSi index and one for the DS index.
 */
using System.Windows.Forms;

public struct Intenal_id
{
    public TextBox DSiIndex;
    public TextBox DSIndex;
}
