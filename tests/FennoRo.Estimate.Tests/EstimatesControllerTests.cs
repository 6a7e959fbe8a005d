/*
 * Runs EstimatesController against the EMS sets in ServiceFixture.Data and against sets built in
 * new folders: All previews readable sets, Ems turns a set into an estimate or supplement model,
 * and Files returns a set's files in base64 or refuses the set with a 400.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Http;
using DotNetCieca.Readers;
using DotNetCieca.Transactions;
using DotNetCieca.Writers;
using FennoRo.Estimate.Controllers;
using FennoRo.Estimate.Models;
using Xunit;

namespace FennoRo.Estimate.Tests
{
    public class EstimatesControllerTests
    {
        private static readonly string Data = ServiceFixture.Data;

        [Fact]
        public void AllPreviewsTheCompleteSetsOnly()
        {
            // Sorting by FileIdentifier puts ADX00017 first, so previews[1] is the CCC estimate.
            var previews = new EstimatesController().All(Data).OrderBy(x => x.FileIdentifier).ToList();

            Assert.Equal(new[] { "ADX00017", "CCCEST01" }, previews.Select(x => x.FileIdentifier));
            var estimate = previews[1];
            Assert.Equal("CLM-2026-0417", estimate.ClaimNumber);
            Assert.Equal("Toyota Camry", estimate.Vehicle);
            Assert.Equal("Ada Lovelace", estimate.Insured);
            Assert.Equal("Charles Babbage", estimate.Claimant);
            Assert.Equal("Lakeside Mutual", estimate.InsuranceCompany);
            Assert.Equal("11/05/2026", estimate.Date);
            Assert.Equal("0", estimate.Supplement);
            Assert.True(estimate.IsCommited);
            Assert.Equal("S01", previews[0].Supplement);
            Assert.False(previews[0].IsCommited);
            Assert.Equal("HB-77031", previews[0].ClaimNumber);

            // A folder that does not exist gives an empty list, not an exception.
            Assert.Empty(new EstimatesController().All(Path.Combine(Data, "missing")));

            // Each round copies the CCCEST01 files as GOOD000i and writes a BAD0000i set of plain
            // text beside them; only the five GOOD sets should be previewed, so the new folder
            // must start with nothing else in it.
            string folder = ServiceFixture.NewFolder();
            for (int i = 0; i < 5; i++)
            {
                foreach (string file in Directory.GetFiles(Data, "CCCEST01.*"))
                {
                    File.Copy(file, Path.Combine(folder, "GOOD000" + i + Path.GetExtension(file)));
                    File.WriteAllText(Path.Combine(folder, "BAD0000" + i + Path.GetExtension(file)), "not a table");
                }
            }
            Assert.Equal(5, new EstimatesController().All(folder).Count());
        }

        [Fact]
        public void EmsWorksOutTheEstimateAndTheSupplement()
        {
            var estimate = Assert.IsType<EstimateTransactionModel>(new EstimatesController().Ems(Data, "CCCEST01"));

            Assert.Equal(new[] { 1, 2, 4, 5 }, estimate.PartsPrice.Select(x => x.LineItem));
            Assert.Equal("Sublet", estimate.PartsPrice[2].Operation);
            Assert.Equal("Body", estimate.PartsPrice[0].LaborType);
            Assert.Equal(420m, estimate.SubtotalPartsAmount);
            Assert.Equal(12.5m, estimate.OtherPartsAmount);
            Assert.Equal(2.5m, estimate.SubtotalBodyLaborHours);
            Assert.Equal(58m, estimate.SubtotalBodyLaborRate);
            Assert.Equal(180m, estimate.SubtotalPaintLaborAmount);
            Assert.Equal(945m, estimate.Subtotal);
            Assert.Equal(new DateTime(2026, 10, 28), estimate.DateOfLoss);
            Assert.Equal("Shop Standard 2026", estimate.ProfileId);
            Assert.Equal(EstimatingPlatform.CCC, estimate.EstimatingPlatform);

            // CiecaReader.Read makes a SupplementTransaction whenever SUPP_NO is neither empty nor
            // "0", as with S01 here, and maps an EST_SYSTEM of A to Audatex.
            var supplement = Assert.IsType<SupplementTransactionModel>(new EstimatesController().Ems(Data, "ADX00017"));

            Assert.Equal("S01", supplement.Number);
            Assert.Equal(EstimatingPlatform.Audatex, supplement.EstimatingPlatform);
            Assert.Equal("Okafor Nia", supplement.DamageAssessedBy);
            Assert.Equal(0m, supplement.SubtotalPartsAmount);
            Assert.Null(supplement.DateOfLoss);
        }

        [Fact]
        public void FilesHandsOverTheSetAndRefusesOnesThatCannotBeAttached()
        {
            var files = new EstimatesController().Files(Data, "CCCEST01");

            // Every file whose name starts with CCCEST01 must come back, each with its exact bytes
            // in base64.
            Assert.Equal(Directory.GetFiles(Data, "CCCEST01*").Select(Path.GetFileName).OrderBy(x => x), files.Select(x => x.Filename).OrderBy(x => x));
            foreach (EmsFile file in files)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(Data, file.Filename)), Convert.FromBase64String(file.Content));
            }

            // The copy adds a CCCEST012 set that shares the prefix, which Files must leave out,
            // and it holds CCCEST01.lin open in another stream while Files reads the set.
            string folder = ServiceFixture.NewFolder();
            foreach (string file in Directory.GetFiles(Data, "CCCEST01.*"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
                File.Copy(file, Path.Combine(folder, "CCCEST012" + Path.GetExtension(file)));
            }
            using (File.OpenRead(Path.Combine(folder, "CCCEST01.lin")))
            {
                Assert.Equal(files.Select(x => x.Filename).OrderBy(x => x), new EstimatesController().Files(folder, "CCCEST01").Select(x => x.Filename).OrderBy(x => x));
            }
            // With V_MILEAGE empty, the writer stores a one-character C field holding one space,
            // which reads back trimmed to empty.
            Assert.StartsWith("EMS does not contain mileage", Refusal(folder, "NOMILES1", EstimatingPlatform.CCC, "2.6", ""));
            // Writing for Audatex adds the a, b and v letters to the ad1, ad2 and veh names;
            // because a mileage is given, the refusal is expected to come from version 2.01.
            Assert.StartsWith("WARNING: You are attempting to upload Audatex 2.01", Refusal(folder, "ADX00201", EstimatingPlatform.Audatex, "2.01", "18400"));
        }

        /// <summary>
        /// Writes only the .env, .ad1, .ad2 and .veh files, with EST_SYSTEM set to the platform's
        /// first letter, then expects Files to throw an HttpResponseException with 400 and returns
        /// its body text.
        /// </summary>
        private static string Refusal(string folder, string identifier, EstimatingPlatform platform, string emsVersion, string mileage)
        {
            var transaction = new AdministrativeDataTransaction { EstimatingPlatform = platform };
            transaction.EnvelopeData.EMS_VER = emsVersion;
            transaction.VehicleData.V_MILEAGE = mileage;
            new CiecaWriter(identifier, transaction).Write(folder);

            var error = Assert.Throws<HttpResponseException>(() => new EstimatesController().Files(folder, identifier));
            Assert.Equal(HttpStatusCode.BadRequest, error.Response.StatusCode);
            return error.Response.Content.ReadAsStringAsync().Result;
        }
    }
}
