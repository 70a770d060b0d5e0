/*
 * Serializable commodity code with a description; checkValidation throws an Exception with a
 * user-facing message when the code is null or empty, contains a non-digit, or is longer than
 * eight digits.
 */
using System;
using System.Text.RegularExpressions;

namespace SelleRio.Data
{
    [Serializable]
    public class CommodityNomenclatureItem
    {
        private string _code;
        public String Code
        {
            get
            {
                return _code ;
            }
            set
            {
                _code = value;
            }
        }
        public String definition { get; set; }

        public void checkValidation()
        {
            if (Code == null || Code.Length == 0)
            {
                throw new Exception("Код ТН ВЭД не должен быть пустым");
            }
            // Example: "6403" passes, "64-03" fails here, and "123456789" passes here but fails
            // the length check.
            Regex rx = new Regex(@"^\d+$");
            if (!rx.IsMatch(Code))
            {
                throw new Exception("Код ТН ВЭД должен состоять только из цифр");
            }
            if (Code.Length > 8)
            {
                throw new Exception("Код ТН ВЭД может состоять максимум из 8 цифр");
            }
        }
    }
}
