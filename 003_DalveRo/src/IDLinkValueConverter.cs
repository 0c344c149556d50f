/*
 * Declares a link value converter that adds nothing to its base LinkValueConverter.
 */
namespace DalveRo
{
    class IDLinkValueConverter : LinkValueConverter
    {
       
    }

}
