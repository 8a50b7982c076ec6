/*
 * Lets a caller request help by a topic string or by a HelpContextEnum value.
 */
namespace Galdevia.IPOffice.Help
{
    public interface IMainFormHelp
    {
        void ProvideHelp(string topic);
        void ProvideHelp(HelpContextEnum topic);
    }
}
