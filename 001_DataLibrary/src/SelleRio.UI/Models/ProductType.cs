/*
 * Serializable product type name, set through the property or the constructor; checkValidation
 * throws when it is null, empty or longer than 16 characters.
 */
using System;

namespace SelleRio.Data
{
    [Serializable]
    public class ProductType
    {
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public ProductType() { }
        public ProductType(string name) { _name = name; }

        public void checkValidation()
        {
            if (_name == null || _name.Length == 0)
            {
                throw new Exception("Наименование типа товара не должно быть пустым");
            }
            // Example: a 16-character name passes, a 17-character one throws.
            if (_name.Length > 16)
            {
                throw new Exception("Наименование не должно превышать длины в 16 символов");
            }
        }
    }
}
