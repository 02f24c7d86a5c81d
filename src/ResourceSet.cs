/*
 * Totals resource counts by type, summing duplicate types. Example: two entries of one type with
 * counts 3 and 2 store 5 under that type.
 */
using System.Collections.Generic;

namespace GartaLin
{
    public class ResourceSet
    {
        public ResourceSet()
        {
        }

        public ResourceSet(Resource[] stack)
        {
            // A null array throws when Length is read; an empty array leaves the set empty.
            for (int index = 0; index < stack.Length; ++index)
            {
                this.AddResource(stack[index]);
            }
        }

        public void AddResource(Resource resource)
        {
            // A missing type is added with 0 first, so the addition below always finds the key.
            if (!this.resources.ContainsKey(resource.Type))
                this.resources.Add(resource.Type, 0);
            this.resources[resource.Type] = this.resources[resource.Type] + resource.Count;
        }

        private Dictionary<Resource.eType, int> resources = new Dictionary<Resource.eType, int>();
    }
}
