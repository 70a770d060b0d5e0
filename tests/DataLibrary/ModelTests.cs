/*
 * Tests DataLibrary and SelleRio models without any service. The tests cover what Logger writes as
 * read back by FileHelper, the checks in CommodityNomenclatureItem and ProductType that throw a
 * plain Exception with a message, the marking types, and SettingsConnectionOMS.Clone. Each test
 * builds its own objects and paths, so no fixture is needed.
 */
using System;
using System.IO;
using System.Linq;
using DataLibrary;
using SelleRio;
using SelleRio.Data;
using SelleRio.UI.Models;
using Xunit;

namespace ProofsAndAlgorithms.Tests.DataLibrary
{
    public class ModelTests
    {
        [Fact]
        public void LoggerWritesMessageReadBackByFileHelper()
        {
            // A fresh directory per run means Single can find only this test's log file.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            new Logger(Path.Combine(dir, "logs"), true).log("сообщение в лог");

            // Logger joins with '\\' as on Windows: on Linux the file lands beside "logs", with the backslash in its name.
            string file = Directory.GetFiles(dir).Single(f => Path.GetFileName(f).StartsWith("logs\\") && f.EndsWith(".log"));
            // The whole file equals the message, so Logger writes the message text and nothing
            // around it.
            Assert.Equal("сообщение в лог", FileHelper.readAllData(file));
        }

        [Theory]
        [InlineData(null, "Код ТН ВЭД не должен быть пустым")]
        [InlineData("", "Код ТН ВЭД не должен быть пустым")]
        [InlineData("6403a", "Код ТН ВЭД должен состоять только из цифр")]
        [InlineData("640399931", "Код ТН ВЭД может состоять максимум из 8 цифр")]
        public void CommodityNomenclatureItemRules(string code, string message)
        {
            var item = new CommodityNomenclatureItem { Code = code };
            // Assert.Throws<Exception> passes only for exactly Exception, not a subclass, so the
            // checks must throw that type.
            Assert.Equal(message, Assert.Throws<Exception>(() => item.checkValidation()).Message);
        }

        [Theory]
        [InlineData(null, "Наименование типа товара не должно быть пустым")]
        [InlineData("", "Наименование типа товара не должно быть пустым")]
        [InlineData("Обувь мужская зимняя", "Наименование не должно превышать длины в 16 символов")]
        public void ProductTypeRules(string name, string message)
        {
            Assert.Equal(message, Assert.Throws<Exception>(() => new ProductType(name).checkValidation()).Message);
        }

        [Fact]
        public void ValidValuesPass()
        {
            // "64039993" has exactly 8 digits, the largest length allowed, and "Обувь" has 5
            // characters; neither call may throw.
            new CommodityNomenclatureItem { Code = "64039993" }.checkValidation();
            new ProductType("Обувь").checkValidation();
        }

        [Fact]
        public void MarkingTypesAndSettings()
        {
            var all = TypeMarking.getAll();
            // getAll returns the types in this fixed order by Name, while ToString gives the
            // display name.
            Assert.Equal(new[] { "lp", "shoes", "pharma", "tobacco", "tires", "photo", "perfum", "milk", "bicycle", "wheelchairs", "water" },
                all.Select(t => t.Name).ToArray());
            Assert.Equal("Обувь", TypeMarking.Shoes.ToString());

            // ISMP = { Token = ... } sets Token on the objects the settings already hold. The
            // comparison then shows that Clone carries every listed field, including
            // CertCurrentUser false.
            SettingsConnectionOMS clone = new SettingsConnectionOMS { TypeMarking = TypeMarking.Milk, Host = "http://oms", OMSID = "oms-1", ConnectionID = "c-1",
                ISMP = { Token = "t-ismp" }, Markirovka = { Token = "t-mark" }, Certificate = "cert", CertificateThumbprint = "ab12", CertCurrentUser = false }.Clone();
            Assert.Equal(new[] { "milk", "http://oms", "oms-1", "c-1", "t-ismp", "t-mark", "cert", "ab12", "False" },
                new[] { clone.TypeMarking.Name, clone.Host, clone.OMSID, clone.ConnectionID, clone.ISMP.Token, clone.Markirovka.Token, clone.Certificate, clone.CertificateThumbprint, clone.CertCurrentUser.ToString() });
        }
    }
}
