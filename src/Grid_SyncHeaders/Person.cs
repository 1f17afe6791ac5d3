/*
 * Data model shown in the grids: each Person has a name, an age and a collection of Infant
 * children, and each child has its own name and age.
 */
using System.Collections.ObjectModel;


namespace Grid_SyncHeaders
{
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public ObservableCollection<Infant> Children { get; private set; }

        public Person()
        {
            this.Children = new ObservableCollection<Infant>();
        }
    }

    public class Infant
    {
        public string Name { get; set; }
        public int Age { get; set; }
    }
}
