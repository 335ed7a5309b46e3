/*
 * An observable list of strings that raises change notifications and adds no members of its own.
 */
using System.Collections.ObjectModel;

namespace Norrano.EasyTune.GraphicsCard
{
    public class StringCollection : ObservableCollection<string>
    {
        public StringCollection()
            : base()
        {

        }
    }
}
