namespace MinoLia.CustomControl
{
    public interface IToolStripGroupItem
    {
        ItemGroup Group { get; set; }
        bool IsSelected { get; }
        object Value { get; set; }
    }
}
