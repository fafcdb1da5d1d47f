namespace DravoTec.WinForms.Internal
{
	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);
}
