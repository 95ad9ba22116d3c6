namespace Ixtelin.Synapse3.HueModel
{
    /// <summary>
    /// What HueSetting.txt holds.
    /// </summary>
    public class HueSetting
    {
        public bool IsFirstLoad { get; set; } = true;
    }
}
