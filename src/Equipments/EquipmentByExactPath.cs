namespace ZalmeMex.Equipments
{
    public abstract partial class Equipment
    {
        /// <summary>
        /// The equipment at exactly this path below this one ("/site/1/energy_system/1" from the
        /// site), or null; as EquipmentBase/Equipment.cs (the newer version) finds it, for the
        /// callers of this version (web pages, serial devices).
        /// </summary>
        public Equipment GetEquipmentByExactPath(string path)
        {
            string start = GetRelPath();
            if (path.StartsWith(start))
            {
                path = path.Substring(start.Length);
                if (string.IsNullOrEmpty(path))
                {
                    return this;
                }
            }

            for (int i = ListOfSubEquipment.Count - 1; i >= 0; i--)
            {
                if (path.StartsWith(ListOfSubEquipment[i].GetRelPath()))
                {
                    return ListOfSubEquipment[i].GetEquipmentByExactPath(path);
                }
            }
            return null;
        }
    }
}
