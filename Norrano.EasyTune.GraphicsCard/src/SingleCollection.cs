/*
 * An observable list of float values that raises change notifications and adds no members of its
 * own.
 */
using System.Collections.ObjectModel;

namespace Norrano.EasyTune.GraphicsCard
{
    public class SingleCollection : ObservableCollection<float>
    {
        public SingleCollection()
            : base()
        {

        }
    }
}
