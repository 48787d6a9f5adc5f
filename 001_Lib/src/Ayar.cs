/*
 * Holds the application's configuration as static properties shared by all code in the process. It
 * also sets the calling thread's culture from a language record read through VT.DilSec. Readers
 * such as Apim read a property at the moment of each call, so a value assigned at runtime applies
 * to the next call without any reload step.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Globalization;

namespace Lib
{
    /// <summary>
    /// Process-wide settings held in static properties with no locking. Until something assigns
    /// them, each holds its type default: false, 0, null or DateTime.MinValue (the vendor's service
    /// addresses excepted).
    /// </summary>
    public class Ayar
    {
        public static DateTime IlkFis { get; set; }
        public static bool Admin { get; set; }
        /// <summary>
        /// Menuler, Yazicilar, Subem and VatanSmsAyarim are reference types. Any member access on
        /// them before a load fails with a NullReferenceException.
        /// </summary>
        public static List<frMenu> Menuler { get; set; }
        public static VatanSmsAyar VatanSmsAyarim { get; set; }
        public static int CagriSayisi { get; set; }
        public static int Versiyon { get; set; }
        public static string VersiyonBilgi { get; set; }
        public static string RaporTel { get; set; }
        public static bool OdemeTipiResimli { get; set; }
        public static bool UrunResimli { get; set; }
        public static string GirisArkaplan { get; set; }
        public static string MusteriEkraniResim { get; set; }
        public static bool MusteriEkraniSlayt { get; set; }
        public static string RaporLogo { get; set; }
        public static string LoginLogo { get; set; }
        public static string TeraziPort { get; set; }
        public static string CekmecePort { get; set; }
        public static string TeraziModel { get; set; }
        public static string SatirLedPort { get; set; }
        public static string GirisEkraniRaporu { get; set; }
        public static string BarkodTipi { get; set; }
        public static bool CallerId { get; set; }
        public static bool CallerIdServis { get; set; }
        public static bool FaturadaVarsayilanKdvDahil { get; set; }
        public static bool TartimTutarPenceresi { get; set; }
        public static bool GarsonSor { get; set; }
        public static bool MaliyetHesapla { get; set; }
        public static int SubeId { get; set; }
        public static bool SatistaMusteriSec { get; set; }
        public static bool CokluFirma { get; set; }
        public static bool Ozet { get; set; }
        public static bool AdisyondaMiktarGrupla { get; set; }
        public static bool BekletOtomatikYazdir { get; set; }
        public static bool MutfakFisindeUrunGruplama { get; set; }
        public static bool Dokunmatik { get; set; }
        public static bool OtoCekmece { get; set; }
        public static bool ParaUstu { get; set; }
        public static bool ZRaporundaTarihSor { get; set; }
        public static bool IptaldeAciklamaSor { get; set; }
        public static bool YazarkasaAcikBaslasin { get; set; }
        public static bool OmniKdvUruneGore { get; set; }
        public static bool MutfakFisiBasma { get; set; }
        public static bool BekletButonuGorunur { get; set; }
        public static bool SatisOtomatikYazdir { get; set; }
        public static bool OdemedeMutfakFisi { get; set; }
        public static bool TepsiKoliGoster { get; set; }
        public static bool PosCariBakiyeGoster { get; set; }
        public static bool OtomatikGuncelle { get; set; }
        public static bool GuncellemeYap { get; set; }
        public static bool SubeyeAitCariler { get; set; }
        public static bool SatistaUretimEkrani { get; set; }
        public static bool AdisyonOnizleme { get; set; }
        public static bool Mars { get; set; }
        public static bool AdisyonSonrasiIptalYasak { get; set; }
        public static bool StokBitinceSatisYapma { get; set; }
        public static bool InternetZorunlu { get; set; }
        public static bool DebugTest { get; set; }
        public static string Tema { get; set; }
        public static bool PerakendeSatisaIzinVerme { get; set; }
        public static bool CariyeSatistaTransferFisi { get; set; }
        public static bool TransferdeOnay { get; set; }
        public static bool TransferFisiOtomatik { get; set; }
        public static bool TransferFisiCiftYazdir { get; set; }
        public static bool SefYaz { get; set; }
        public static bool KritikSeviyeUyarisi { get; set; }
        public static bool FisIcerikGrupla { get; set; }
        public static bool UrunSatisMiktarlari { get; set; }
        public static bool VeresiyeDetaylari { get; set; }
        public static bool AcikHesapDetaylari { get; set; }
        public static bool MasrafDetaylari { get; set; }
        public static bool CariDetaylari { get; set; }
        public static bool ZStoklar { get; set; }
        public static bool ZStokIslemleri { get; set; }
        public static bool ZMasaBazliSatis { get; set; }
        public static bool CariBazliToplamlar { get; set; }
        public static bool IkramDetaylari { get; set; }
        public static bool IptalDetaylari { get; set; }
        public static string SertifikaMetni { get; set; }
        public static string LoginMail { get; set; }
        public static string LoginTel1 { get; set; }
        public static string LoginTel2 { get; set; }
        public static string LoginWeb { get; set; }
        public static string LoginWhatsapp { get; set; }
        public static string SunmiPort { get; set; }
        public static string OmniPort { get; set; }
        public static string OneClickPort { get; set; }
        public static string OneClickKey { get; set; }
        public static string SmartOnePort { get; set; }
        public static string SmartOneMerchantId { get; set; }
        public static string Adres1 { get; set; }
        public static string Adres2 { get; set; }
        public static string Telefon { get; set; }
        public static string CekSenetTipi { get; set; }
        public static bool MasaKapanistaTezgah { get; set; }
        public static bool AlisFatOzelFiyat2 { get; set; }
        public static bool EkstredeSaat { get; set; }
        public static bool MutfakFisindeFirmaAdi { get; set; }
        public static bool AdisyondaFirmaAdi { get; set; }
        public static bool AdisyondaGarsonAdi { get; set; }
        public static bool BekletteMutfakFisi { get; set; }
        public static bool SatisEkranindaSaat { get; set; }
        public static bool RaporSifreSor { get; set; }
        public static bool KuverGosterme { get; set; }
        public static bool CariTriggerKullanma { get; set; }
        public static bool UrunKayittaAlisFiyati { get; set; }
        public static bool AlisFiyatiKdvli { get; set; }
        public static bool UrunKoduZorunlu { get; set; }
        public static bool PaketEkraniTarihSecimli { get; set; }
        public static bool Wolt { get; set; }
        public static bool Bolt { get; set; }
        public static bool Delivery189 { get; set; }
        public static bool YonTuslariYerineIskontoVeKK { get; set; }
        public static bool BeklettePlasiyerSec { get; set; }
        public static bool MasaustunuGoster { get; set; }
        public static bool MasadaUstuneEkleme { get; set; }
        public static bool OdemeTipindeOnayAl { get; set; }
        public static bool YazdirmaServisi { get; set; }
        public static bool MasaNot { get; set; }
        public static bool CariSatisSonrasiBakiyeBilgisi { get; set; }
        public static bool StokDegeriSatisFiyatindan { get; set; }
        public static bool BarkodBulunamadigindaKayit { get; set; }
        public static bool SatistaMustahsilSor { get; set; }
        public static bool BktsAktif { get; set; }
        public static bool CZSTSFSSLMS { get; set; }
        public static string OzelBarkodBaslangic { get; set; }
        public static string UrunButtonRenk { get; set; }
        public static string LoginKonum { get; set; }
        public static string LoginSeffaflik { get; set; }
        public static bool TepsiKoli { get; set; }
        public static bool BarkodSes { get; set; }
        public static bool StokSayimdaDevir { get; set; }
        public static bool KGTeraziSatislariGrupla { get; set; }
        public static bool OzelBarkodKullanimi { get; set; }
        public static bool OtomatikDara { get; set; }
        public static bool TeraziEksiyeDusmesin { get; set; }
        public static string AcDelay { get; set; }
        public static bool SmsVatan { get; set; }
        public static bool smsNetGsmFisSilSonrasi { get; set; }
        public static bool smsNetGsm { get; set; }
        public static string SmsVatanMusteriNo { get; set; }
        public static string SmsVatanKullaniciAdi { get; set; }
        public static string SmsVatanSifre { get; set; }
        public static string SmsVatanOrjinator { get; set; }
        public static string SmsNetGsmBaslik { get; set; }
        public static string SmsNetGsmKullanici { get; set; }
        public static string SmsNetGsmParola { get; set; }
        public static string SmsNetGsmTelefonlar { get; set; }
        public static string SmsFaturaSablon { get; set; }
        public static string smsKasaSablon { get; set; }
        public static string smsBilgilendirmeSablon { get; set; }
        public static string smsYasalUyari { get; set; }
        public static bool FaturadaKantarFisi { get; set; }
        public static bool TezgahFiyatKullan { get; set; }
        public static bool eFaturaTicari1 { get; set; }
        public static string Ticari1ApiKey { get; set; }
        public static string Ticari1SecretKey { get; set; }
        public static string Ticari1MusteriId { get; set; }
        public static bool eFatura { get; set; }
        public static bool eMustahsil { get; set; }
        public static bool EFTest { get; set; }
        public static bool EMTest { get; set; }
        public static bool ESTest { get; set; }
        public static string EFSeri { get; set; }
        public static string EMSeri { get; set; }
        public static int EFSira { get; set; }
        public static int EMSira { get; set; }
        public static string EFPK { get; set; }
        public static string EMPK { get; set; }
        public static string eFaturaFirmaKodu { get; set; }
        public static string eFaturaKullaniciAdi { get; set; }
        public static string eFaturaParola { get; set; }
        public static string BktsKullaniciAdi { get; set; }
        public static string BktsParola { get; set; }
        /// <summary>
        /// Apim appends "Api/" or "api/..." directly to ApimUrl. If the value were reassigned
        /// without the trailing slash, the path would merge into the last segment of the host or
        /// path instead of starting a new segment.
        /// </summary>
        public static string BktsUrl { get; set; }
        /// <summary>
        /// Base addresses (ending with a slash) of the vendor's web services: Apim's reports and
        /// company register, Cek's server date and subscription check, Ftp's server date and backup
        /// upload. Each starts at the service's own address.
        /// </summary>
        public static string ApimUrl { get; set; } = "https://api.posservice.example/";
        public static string CekUrl { get; set; } = "https://api.vendor.example/";
        public static string FtpUrl { get; set; } = "https://api.backupservice.example/";
        /// <summary>
        /// The Bkts, e-invoice and SMS groups above each split one service's settings across
        /// several independent properties. Nothing here checks that a group is filled in together.
        /// </summary>
        public static string BktsToken { get; set; }
        public static string BktsFirmaAdi { get; set; }
        public static string BktsKey { get; set; }
        public static string BktsGln { get; set; }
        public static int MenuFirmaId { get; set; }
        public static int YazarkasaKdv { get; set; }
        public static int PaketFisYukseklik { get; set; }
        public static int PaketFisGenislik { get; set; }
        public static int QrUyariMilisaniye { get; set; }
        public static int QrUyariSayisi { get; set; }
        public static int QrUyariAralikSaniye { get; set; }
        public static int PaketSalonFisYukseklik { get; set; }
        public static int KategYukseklik { get; set; }
        public static int UrunButonYukseklik { get; set; }
        public static int UrunButonGenislik { get; set; }
        public static int OdemeTipiYukseklik { get; set; }
        public static int SalonYukseklik { get; set; }
        public static int SolEkranGenislik { get; set; }
        public static int VadeHatirlatGunSayisi { get; set; }
        public static int RaporYuzde { get; set; }
        public static int KuverYuzde { get; set; }
        public static int IskontoLimiti { get; set; }
        public static int Mertebe { get; set; }
        public static int MerkezSubeId { get; set; }
        public static string MerkezSqlSunucu { get; set; }
        public static string MerkezSqlKullanici { get; set; }
        public static string MerkezSqlParola { get; set; }
        public static string Firma { get; set; }
        public static string Slogan { get; set; }
        public static string Satir2 { get; set; }
        public static bool KuverZorunlu { get; set; }
        public static bool GarsonIptalEdebilsin { get; set; }
        public static string Kuver { get; set; }
        public static int DepoId { get; set; }
        public static bool Arab { get; set; }
        public static bool MasaBolge { get; set; }
        public static bool IkramAciklamaSor { get; set; }
        public static bool OzelAcilisSaatiKullan { get; set; }
        public static string AcilisSaati { get; set; }
        public static bool UrundeFiyatGoster { get; set; }
        public static bool MasadaGarsonGoster { get; set; }
        public static bool MasadaTutarGoster { get; set; }
        public static bool MasadaGecenSureGoster { get; set; }
        public static int Doviz { get; set; }
        public static int SonFisNo { get; set; }
        public static List<frYazici> Yazicilar { get; set; }
        public static int MasaMesgulDakika { get; set; }
        public static string IrsaliyeSeri { get; set; }
        public static int IrsaliyeSira { get; set; }
        public static string FaturaSeri { get; set; }
        public static int FaturaSira { get; set; }
        public static frCari Subem { get; set; }
        public static int FaturaSiraIlk { get; set; }
        public static bool SadeMutfakFisi { get; set; }
        public static bool SadeAdisyon { get; set; }
        public static bool AdisyondaMasaKilitle { get; set; }
        public static bool UrunBazliMutfakFisi { get; set; }
        public static bool MutfakFisindeSalonGorunmesin { get; set; }
        public static bool KisiSayisiSor { get; set; }
        public static bool TekGarson { get; set; }
        public static bool MusteriEkrani { get; set; }
        public static bool MusteriEkraniAktif { get; set; }
        public static string MutfakYazici { get; set; }
        public static string PosYazici { get; set; }
        public static string FaturaYazici { get; set; }
        public static string BarkodYazici { get; set; }
        public static string DizaynSevkFatura { get; set; }
        public static string DizaynSevkIrsaliye { get; set; }
        public static string DizaynCariFatura { get; set; }
        public static string OzelBarkodDizayn { get; set; }
        public static string RafEtiketiDizayn { get; set; }
        public static string DizaynEF { get; set; }
        public static string DizaynEA { get; set; }
        public static string DizaynEM { get; set; }
        public static int SonKategId { get; set; }
        public static int SonAltKategId { get; set; }
        /// <summary>
        /// Returns false only when something throws, such as VT.DilSec failing, or CultureCode
        /// being null or not a culture name .NET recognises. In that case the first CultureInfo
        /// constructor throws before any assignment, so the thread keeps its previous cultures.
        /// </summary>
        public static bool DilAyarla(SqlConnection con, int dilId)
        {
            try
            {
                // A null result, meaning no language matched dilId, falls back to Turkish instead
                // of failing.
                frDil dil = VT.DilSec(con, dilId);
                if (dil != null)
                {
                    // CurrentCulture drives number, date and currency formatting, while
                    // CurrentUICulture selects localized resources, so both are set from the same
                    // code. For a record whose CultureCode is "en-US", both become en-US. Only the
                    // calling thread changes; threads that already exist keep their own cultures.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(dil.CultureCode);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(dil.CultureCode);
                }
                else
                {
                    // This is the fallback for an unknown dilId. Formatting then uses Turkish
                    // conventions, such as a comma as the decimal separator.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("tr-TR");
                }
                // True means a culture was applied, either the record's or the tr-TR fallback. It
                // does not mean the requested language was found.
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }
    }
}
