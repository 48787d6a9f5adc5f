/*
 * Declares data-only classes in the Lib namespace. Every member is an auto-implemented get/set
 * property, with no constructors, validation or logic, so an instance holds exactly what callers
 * assign. Unset members keep language defaults: null for strings, lists and nested objects, 0 for
 * numbers, false for bools and DateTime.MinValue for dates. Entity supplies the single int Id that
 * most classes inherit, while a few declare their own Id and some have none. The repeated
 * namespace Lib blocks merge into one namespace, so every class name here must be unique across
 * the assembly.
 */
using System;
using System.Collections.Generic;
using Lib;

namespace Lib
{
    /// <summary>
    /// Base class whose only member is an int Id, so code typed against Entity can read the key of
    /// any derived record. Id stays 0 until assigned, and nothing here checks that it is positive
    /// or unique.
    /// </summary>
    public class Entity
    {
        public int Id { get; set; }
    }


    /// <summary>
    /// Groups six lists, a key string, a date and a firm object into one object with no Id of its
    /// own. No list is created here, so each stays null until assigned and must be checked before
    /// enumerating.
    /// </summary>
    public class MobilRaporJsonModel
    {
        public List<frLog> Loglar { get; set; }
        public List<frListCariMobil> Cariler { get; set; }
        public List<frZUrunler> Urunler { get; set; }
        public List<frListVarliklar> Varliklar { get; set; }
        public List<frListKasaMobil> Kasa { get; set; }
        public List<ZModel> Z { get; set; }
        /// <summary>
        /// The product key the report is sent with, the same one that Apim sends as p.
        /// </summary>
        public string p { get; set; }
        /// <summary>
        /// Reads DateTime.MinValue when never set, which cannot be told apart from a date that was
        /// really assigned that value.
        /// </summary>
        public DateTime Tarih { get; set; }
        public frApiFirma Firma { get; set; }

    }
}
namespace Lib
{
    /// <summary>
    /// Holds only a token string, reached through OneClickRoot.data; it is null when data is null
    /// or the token was never set.
    /// </summary>
    public class OneClickData
    {
        public string access_token { get; set; }
    }

    /// <summary>
    /// Wraps a data object beside an int code and a message. RootBilgi and RootShiftBilgi declare
    /// code as a string instead, so the same comparison cannot be written the same way for both
    /// families.
    /// </summary>
    public class OneClickRoot
    {
        public OneClickData data { get; set; }
        public int code { get; set; }
        public string message { get; set; }
    }
    public class OneClickShiftData
    {
        public bool shift_open { get; set; }
        /// <summary>
        /// Typed as object, so it keeps whatever value is assigned without conversion.
        /// DataShiftBilgi declares the same-named member as a string.
        /// </summary>
        public object shift_open_time { get; set; }
    }

    public class OneClickShiftRoot
    {
        public OneClickShiftData data { get; set; }
        public int code { get; set; }
        public string message { get; set; }
    }
   
    /// <summary>
    /// Same code and message shape as OneClickRoot; only the type of data differs.
    /// </summary>
    public class OneClickSaleSonucRoot
    {
        public OneCliskSaleSonucData data { get; set; }
        public int code { get; set; }
        public string message { get; set; }
    }
}
namespace Lib
{
    //fitness merkezleri için cari kartı
    
    public class frFitnessCari:Entity
    {
        /// <summary>
        /// Aktif defaults to false, so a record built without setting it is inactive.
        /// </summary>
        public bool Aktif { get; set; }
        public string Ad { get; set; }
        public string Barkod { get; set; }
        public DateTime KayitTarihi { get; set; }
        /// <summary>
        /// Plain int with no lower bound, so nothing here stops it from going below zero.
        /// </summary>
        public int KalanHak { get; set; }

    }

    //fitness merkezleri için hareket kartı
    public class frFitnessHareket : Entity
    {
        /// <summary>
        /// Holds ids beside the name strings declared further down (Kasiyer, IslemTipi, OdemeTipi,
        /// CariAdi). Nothing links an id to its string, so changing KasiyerId, for example, leaves
        /// Kasiyer as it was.
        /// </summary>
        public int FitnessCariId { get; set; }
        public int Miktar { get; set; }
        public decimal Tutar { get; set; }
        public DateTime Tarih { get; set; }
        public int IslemTipiId { get; set; }
        public int KasiyerId { get; set; }
        /// <summary>
        /// Unset dates read DateTime.MinValue, so an SKT that was never filled compares as earlier
        /// than any real date.
        /// </summary>
        public DateTime SKT { get; set; }
        public int OdemeTipiId { get; set; }

        //sadece burada
        public string Kasiyer { get; set; }
        public string IslemTipi { get; set; }
        public int HakBakiye { get; set; } //kalan hak hesaplaması için
        public string OdemeTipi { get; set; }
        public string CariAdi { get; set; }

        /// <summary>
        /// Row order used in listings, separate from the Id key.
        /// </summary>
        public int Sira { get; set; }//listelerde sıra db naki satırı

    }

}
namespace Lib
{
    /// <summary>
    /// Root of a three-level tree: its categories hold ListeUrun products, which hold ListeOpsiyon
    /// options. Every list at every level starts null, so a walk of the tree must null-check each
    /// level.
    /// </summary>
    public class MenuGuncelleModel
    {
        public int FirmaId { get; set; }
        public List<mnKategori> ListeKategori { get; set; }
        public List<mnMasa> ListeMasa { get; set; }
    }
    /// <summary>
    /// Declares its own Id instead of deriving from Entity, so it cannot be passed where an Entity
    /// is expected, unlike its siblings mnKategori and mnUrun.
    /// </summary>
    public class mnMasa
    {
        public int Id { get; set; }
        public string Masa { get; set; }
        public string Salon { get; set; }
        public int EpId { get; set; }
    }
    public class mnKategori : Entity
    {
        
        /// <summary>
        /// Ad and the five suffixed variants are independent strings; setting one fills none of the
        /// others.
        /// </summary>
        public string Ad { get; set; }
        public string AdEng { get; set; }
        public string AdTr { get; set; }
        public string AdRu { get; set; }
        public string AdAz { get; set; }
        public string AdAr { get; set; }

        /// <summary>
        /// SiraNo is only stored here; no ordering of ListeKategori or ListeUrun by it happens in
        /// these classes.
        /// </summary>
        public int SiraNo { get; set; }
        public string Resim { get; set; }
        public int EpId { get; set; }
        public List<mnUrun> ListeUrun { get; set; }

    }
    public class mnUrun : Entity
    {
        public int KategoriId { get; set; }
        public string Ad { get; set; }
        public string AdTr { get; set; }
        public string AdEng { get; set; }
        public string AdRu { get; set; }
        public string AdAz { get; set; }
        public string AdAr { get; set; }
        public string Aciklama { get; set; }
        public string AciklamaTr { get; set; }
        public string AciklamaEng { get; set; }
        public string AciklamaRu { get; set; }
        public string AciklamaAz { get; set; }
        public string AciklamaAr { get; set; }
        public int EpId { get; set; }
        public int SiraNo { get; set; }
        public string Resim { get; set; }
        /// <summary>
        /// Decimal here, while azUrun.Fiyat and azOpsiyon.Fiyat are strings, so moving a price
        /// between these classes needs a parse or a format step.
        /// </summary>
        public decimal Fiyat { get; set; }
        public List<mnOpsiyon> ListeOpsiyon { get; set; }
    }

    public class mnOpsiyon : Entity
    {
        public string Ad { get; set; }
        public string AdTr { get; set; }
        public string AdEng { get; set; }
        public string AdRu { get; set; }
        public string AdAz { get; set; }
        public string AdAr { get; set; }
        /// <summary>
        /// Holds three links side by side, UrunId, EpOpsiyonId and EpUrunId, none of them checked
        /// against the others or against the owning mnUrun.
        /// </summary>
        public int UrunId { get; set; }
        public int SiraNo { get; set; }
        public int EpOpsiyonId { get; set; }
        public int EpUrunId { get; set; }
        public decimal Fiyat { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Tutar, Nakit and Kart are independent decimals; nothing here makes Nakit plus Kart equal
    /// Tutar, and Sayi is not derived from the lists of records.
    /// </summary>
    public class PaketciRaporu
    {
        public decimal Tutar { get; set; }
        public decimal Nakit { get; set; }
        public decimal Kart { get; set; }
        public string Paketci { get; set; }
        public int Sayi { get; set; }
    }
}
namespace Lib
{
    public class frMasaTasiLog:Entity
    {
        /// <summary>
        /// The old and new table and receipt numbers are separate ints that nothing compares, so
        /// equal old and new values are kept as given.
        /// </summary>
        public int EskiMasaId { get; set; }
        public int YeniMasaId { get; set; }
        public int EskiFisNo { get; set; }
        public int YeniFisNo { get; set; }
        public string Aciklama { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Status record with no Id. Most members are strings, while validity uses two DateTime
    /// members, fiscalModuleReady a bool and storeWebSiteAddress an object.
    /// </summary>
    public class infoSmartOne
    {
        public string status { get; set; }
        public string cashboxTaxID { get; set; }
        public string cashbox_app_version { get; set; }
        public string cashbox_tax_number { get; set; }
        public string cashregister_factory_number { get; set; }
        public string cashregister_model { get; set; }
        public string company_name { get; set; }
        public string company_tax_number { get; set; }
        public bool fiscalModuleReady { get; set; }
        public string fiscal_core_version { get; set; }
        /// <summary>
        /// not_after and not_before are not ordered by anything here; a record can hold not_after
        /// earlier than not_before.
        /// </summary>
        public DateTime not_after { get; set; }
        public DateTime not_before { get; set; }
        public string objectTaxID { get; set; }
        public string object_address { get; set; }
        public string object_name { get; set; }
        public string object_tax_number { get; set; }
        public string packageName { get; set; }
        public string qr_code_url { get; set; }
        public string state { get; set; }
        /// <summary>
        /// Declared as object, unlike the string members around it, so its runtime type depends on
        /// whatever value is assigned.
        /// </summary>
        public object storeWebSiteAddress { get; set; }
        public string terminalID { get; set; }
        public string version { get; set; }
    }

    public class siftDurumSmartOne
    {
        public string status { get; set; }
        /// <summary>
        /// A string, while DataShiftBilgi and OneClickShiftData carry the same kind of flag as a
        /// bool, so reading it as true or false needs a string comparison or parse.
        /// </summary>
        public string isShiftOpen { get; set; }
    }

    /// <summary>
    /// Every member is a string, including last_online_time, so no date parsing happens when this
    /// class is filled.
    /// </summary>
    public class DataBilgi
    {
        public string cashregister_model { get; set; }

        public string cashbox_tax_number { get; set; }

        public string cashbox_factory_number { get; set; }

        public string company_name { get; set; }

        public string company_tax_number { get; set; }

        public string last_online_time { get; set; }

        public string object_address { get; set; }

        public string object_name { get; set; }

        public string object_tax_number { get; set; }

        public string qr_code_url { get; set; }
        public string state { get; set; }
    }

    /// <summary>
    /// code is a string here, not the int used by OneClickRoot, so comparing it with a number needs
    /// conversion first.
    /// </summary>
    public class RootBilgi
    {
        public DataBilgi data { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }



    /// <summary>
    /// shift_open is a bool but shift_open_time is a string, so the time is kept exactly as given,
    /// with no date conversion.
    /// </summary>
    public class DataShiftBilgi
    {
        public bool shift_open { get; set; }
        public string shift_open_time { get; set; }

    }

    public class RootShiftBilgi
    {
        public DataShiftBilgi data { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }
        /// <summary>
        /// Carries access_token at the top level beside code and message, unlike OneClickRoot,
        /// which nests its token inside data.
        /// </summary>
        public class RootOmniGiris
    {
        public string access_token { get; set; }
        public int code { get; set; }
        public string message { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Stok is a stored value, not computed from Gelen, Giden and Satis; for Gelen 10, Giden 2,
    /// Satis 3 it still reads whatever was assigned, and 0 if nothing was.
    /// </summary>
    public class DepoStoklari
    {
        public string UrunAdi { get; set; }
        public decimal Gelen { get; set; }
        public decimal Giden { get; set; }
        public decimal Satis { get; set; }
        public decimal Stok { get; set; }
    }
    /// <summary>
    /// Same pattern per depot: Stok is not derived from Depodan, Depoya and Satis.
    /// </summary>
    public class UrunBazliDepoStoklari
    {
        public string DepoAdi { get; set; }
        public decimal Depodan { get; set; }
        public decimal Depoya { get; set; }
        public decimal Satis { get; set; }
        public decimal Stok { get; set; }
    }
}

namespace Lib
{
    /// <summary>
    /// Holds both ids and display names for the depots, product and user. Nothing keeps them in
    /// step, and KaynakDepoId may equal HedefDepoId because no check compares them.
    /// </summary>
    public class frDepoTransfer : Entity
    {
        public int SubeId { get; set; }
        public int KaynakDepoId { get; set; }
        public int HedefDepoId { get; set; }
        public DateTime Tarih { get; set; }
        public int KullaniciId { get; set; }
        public int UrunId { get; set; }
        public decimal Miktar { get; set; }
        public string KaynakDepo { get; set; }
        public string HedefDepo { get; set; }
        public string UrunAdi { get; set; }
        public string IslemiYapan { get; set; }
    }
}


namespace Lib
{
    /// <summary>
    /// frKat, frOdaTip and frOdaDurum share the same Aktif and Ad shape.
    /// </summary>
    public class frKat : Entity
    {
        public bool Aktif { get; set; }
        public string Ad { get; set; }
    }
    public class frOda : Entity
    {
        public bool Aktif { get; set; }
        public string Ad { get; set; }
        /// <summary>
        /// KatId, OdaTipiId and OdaDurumId are plain ints with no reference held to the matching
        /// objects.
        /// </summary>
        public int KatId { get; set; }
        public int OdaTipiId { get; set; }
        public int OdaDurumId { get; set; }
    }
    public class frOdaTip : Entity
    {
        public bool Aktif { get; set; }
        public string Ad { get; set; }
    }
    /// <summary>
    /// Unlike frKat and frOdaTip, does not derive from Entity and so has no Id property.
    /// </summary>
    public class frOdaDurum
    {
        public bool Aktif { get; set; }
        public string Ad { get; set; }
    }
    public class frRez : Entity
    {
        public bool Aktif { get; set; }
        public int OdaId { get; set; }
        /// <summary>
        /// GirisTarihi and CikisTarihi are not ordered by anything here, so a checkout before the
        /// check-in date is stored as given.
        /// </summary>
        public DateTime GirisTarihi { get; set; }
        public DateTime CikisTarihi { get; set; }
        public DateTime OlusturmaTarihi { get; set; }
        public int OlusturanId { get; set; }
        public string PlakaNo { get; set; }
        public string Aciklama { get; set; }
    }
    /// <summary>
    /// Joins one RezId to one KisiId per record; nothing prevents two records with the same pair.
    /// </summary>
    public class frRezKisi : Entity
    {
        public bool Aktif { get; set; }
        public int RezId { get; set; }
        public int KisiId { get; set; }
    }
}
namespace Lib
{
    public class frQRSiparis : Entity
    {

        public int MasaId { get; set; }
        public int UrunId { get; set; }
        public string Aciklama { get; set; }
        public int Miktar { get; set; }
        /// <summary>
        /// Onaylandi and Vazgecildi are separate bools with no rule between them, so both can be
        /// true at once. OnayTarih reads DateTime.MinValue until set.
        /// </summary>
        public bool Onaylandi { get; set; }
        public bool Vazgecildi { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime OnayTarih { get; set; }
        public decimal Fiyat { get; set; }
        /// <summary>
        /// Secili is an ordinary stored bool like the others.
        /// </summary>
        public bool Secili { get; set; }
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Alindi and Hesap both default to false on a new instance.
    /// </summary>
    public class azGarsonCagir : Entity
    {
        public int FirmaId { get; set; }
        public DateTime Tarih { get; set; }
        public int EpMasaId { get; set; }
        public bool Alindi { get; set; }
        public bool Hesap { get; set; }
    }

    /// <summary>
    /// Holds both EpUrunId and UrunId as separate ints that nothing reconciles.
    /// </summary>
    public class azSepet : Entity
    {
        public int FirmaId { get; set; }
        public DateTime Tarih { get; set; }
        public int EpMasaId { get; set; }
        public int EpUrunId { get; set; }
        public string Aciklama { get; set; }
        public bool Alindi { get; set; }
        public int UrunId { get; set; }
        public int Miktar { get; set; }
    }


    public class azMasa : Entity
    {
        public int FirmaId { get; set; }
        public string Masa { get; set; }
        public string Salon { get; set; }
        public int EpId { get; set; }
    }
    public class azLog : Entity
    {
        public DateTime Tarih { get; set; }
        public string Log { get; set; }
        public int FirmaId { get; set; }
        public string Islem { get; set; }
    }
    /// <summary>
    /// The base Kategori and its four suffixed variants are independent strings.
    /// </summary>
    public class azKategori : Entity
    {
        public string Kategori { get; set; }
        public string Resim { get; set; }
        public int FirmaId { get; set; }
        public string KategoriEng { get; set; }
        public string KategoriRus { get; set; }
        public string KategoriAz { get; set; }
        public string KategoriAr { get; set; }
        public int SiraNo { get; set; }
        /// <summary>
        /// Olusturma and SonGuncelleme are not set automatically; both read DateTime.MinValue
        /// unless a caller assigns them.
        /// </summary>
        public DateTime Olusturma { get; set; }
        public DateTime SonGuncelleme { get; set; }
        public int EpId { get; set; }
    }

    public class azFirma : Entity
    {
        public string FirmaAdi { get; set; }
        public string Kullanici { get; set; }
        public string Parola { get; set; }
        public string Subdomain { get; set; }
        public bool Aktif { get; set; }
        public int Modul { get; set; }
    }


    public class azOpsiyon : Entity
    {
        public int UrunId { get; set; }
        public string OpsiyonAdi { get; set; }
        public string OpsiyonAdiEng { get; set; }
        public string OpsiyonAdiRus { get; set; }
        public string OpsiyonAdiAz { get; set; }
        public string OpsiyonAdiAr { get; set; }
        /// <summary>
        /// Fiyat is a string, so any arithmetic on it needs a parse, and no format is enforced
        /// here.
        /// </summary>
        public string Fiyat { get; set; }
        public int FirmaId { get; set; }
        public int SiraNo { get; set; }
        public DateTime Olusturma { get; set; }
        public DateTime SonGuncelleme { get; set; }
        public int EpId { get; set; }
    }

    public class azUrun : Entity
    {
        public string UrunAdi { get; set; }
        /// <summary>
        /// Fiyat is a string here too, unlike the decimal prices in mnUrun and mnOpsiyon.
        /// </summary>
        public string Fiyat { get; set; }
        public int KategoriId { get; set; }
        public string PisirmeZamani { get; set; }
        public string Aciklama { get; set; }
        public string Resim { get; set; }
        public int FirmaId { get; set; }
        public string UrunAdiEng { get; set; }
        public string UrunAdiRus { get; set; }
        public string UrunAdiAz { get; set; }
        public string UrunAdiAr { get; set; }
        public string AciklamaEng { get; set; }
        public string AciklamaRus { get; set; }
        public string AciklamaAz { get; set; }
        public string AciklamaAr { get; set; }
        public DateTime Olusturma { get; set; }
        public DateTime SonGuncelleme { get; set; }
        /// <summary>
        /// Opsiyon is a bool defaulting to false; no list of azOpsiyon records is attached to this
        /// class.
        /// </summary>
        public bool Opsiyon { get; set; }
        public int SiraNo { get; set; }
        public int EpId { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Five decimal prices with no relation enforced between them; each defaults to 0.
    /// </summary>
    public class ArabFiyat : Entity
    {
        public decimal SatisFiyat { get; set; }
        public decimal TezgahFiyat { get; set; }
        public decimal EkFiyat2 { get; set; }
        public decimal EkFiyat3 { get; set; }
        public decimal EkFiyat4 { get; set; }
    }
    /// <summary>
    /// Kuver is a plain int, so it is not bounded below by anything here.
    /// </summary>
    public class frFisKuver : Entity
        {
            public int SubeId { get; set; }
            public int FisNo { get; set; }
            public int Kuver { get; set; }
            public int BolgeNo { get; set; }
        }
}
namespace Lib
{

    /// <summary>
    /// Durum (string) and DurumSonuc (bool) are set independently, so one does not follow from the
    /// other.
    /// </summary>
    public class Ticari1EfKesSonuc
    {
        public string PdfYol { get; set; }
        public string SeriSira { get; set; }
        public string Durum { get; set; }
        public bool DurumSonuc { get; set; }
    }

    public class Ticari1FaturaCevap
    {
        public List<RESPINVOICE> RESP_INVOICES { get; set; }
        public string USER_MSG { get; set; }
        public string ERROR_DETAIL { get; set; }
        public bool IS_SUCCESS { get; set; }
        public string ERROR_CODE { get; set; }
    }
    /// <summary>
    /// Uses double for quantities and amounts and int for the rate, rather than the decimal used by
    /// most amounts in this file. KDV_TUTARI is not computed from MAL_HIZMET_TUTARI and
    /// URUN_KDV_ORANI; for 100 at rate 20 it stays 0 unless a caller fills it.
    /// </summary>
    public class FATURASATIRLARI
    {
        public string URUN_ADI { get; set; }
        public double URUN_MIKTARI { get; set; }
        public string URUN_BIRIMI { get; set; }
        public double URUN_BIRIM_FIYATI { get; set; }
        public int URUN_KDV_ORANI { get; set; }
        public double KDV_TUTARI { get; set; }
        public double MAL_HIZMET_TUTARI { get; set; }
        public string URUN_FIYAT_PB { get; set; }
    }
    /// <summary>
    /// invoices starts null, like every list here, and MUSTERI_ID defaults to 0.
    /// </summary>
    public class Ticari1EFaturaGonderModel
    {
        public string API_KEY { get; set; }
        public string SECRET_KEY { get; set; }
        public int MUSTERI_ID { get; set; }
        public List<Invoice> invoices { get; set; }
    }
}
namespace Lib
{
    
    public class frSayfaLog : Entity
    {
      
        /// <summary>
        /// Holds FirmaId, a date and a string value; the date defaults to DateTime.MinValue.
        /// </summary>
        public int FirmaId { get; set; }
        public DateTime Tarih { get; set; }
        public string Sayfa { get; set; }
    }
}

namespace Lib
{
    /// <summary>
    /// Declares its own Id instead of deriving from Entity.
    /// </summary>
    public class wbReferanslar
    {
        public int Id { get; set; }
        public bool Aktif { get; set; }
        public int SiraNo { get; set; }
        public string Logo { get; set; }
        public string Aciklama { get; set; }
        public string Sektor { get; set; }
        public string Sehir { get; set; }
        public string Ilce { get; set; }
        public string FirmaAdi { get; set; }
    }
}
namespace Lib
{
    public class StoklarPosModel
    {
        public string UrunAdi { get; set; }
        public decimal Stok { get; set; }
        /// <summary>
        /// Kalan is stored, not computed from Stok and Siparis; for Stok 10 and Siparis 4 it reads
        /// whatever was assigned.
        /// </summary>
        public decimal Siparis { get; set; }
        public decimal Kalan { get; set; }
     

    }
}

namespace Lib
{
    /// <summary>
    /// Holds the date twice, as GonderimTarihi (DateTime) and Tarih (string), and nothing keeps the
    /// two in sync. Odenen and Tutar are likewise independent.
    /// </summary>
    public class PaketGonderimExcel
    {
        public int FisNo { get; set; }
        public string Bolge { get; set; }
        public string Gsm1 { get; set; }
        public string Gsm2 { get; set; }
        public string Musteri { get; set; }
        public string Adres { get; set; }
        public string Urun { get; set; }
        public string Tipi { get; set; }
        public DateTime GonderimTarihi { get; set; }
        public string Tarih { get; set; }
        public string SiparisNot { get; set; }
        public string OdemeSekli { get; set; }
        public decimal Odenen { get; set; }
        public decimal Tutar { get; set; }
    }
    public class PaketGonderimExcelUrunSatir
    {
        public string UrunAdi { get; set; }
        /// <summary>
        /// Miktar is decimal, so fractional quantities are kept.
        /// </summary>
        public decimal Miktar { get; set; }
    }
    /// <summary>
    /// Bas and Bit are not ordered by anything here. The three row lists start null, and Toplamlar
    /// is not summed from the other two.
    /// </summary>
    public class PaketGonderimRaporModel
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public List<PaketGonderimRaporSatir> GelAlSatirlar { get; set; }
        public List<PaketGonderimRaporSatir> PaketSatirlar { get; set; }
        public List<PaketGonderimRaporSatir> Toplamlar { get; set; }
    }
    public class PaketGonderimRaporSatir
    {
        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        /// <summary>
        /// Text form of the quantity for units such as a box, kept beside
        /// the numeric Miktar.
        /// </summary>
        public string MiktarStr { get; set; } //mesela 1 kutu dendiği için
    }
}
namespace Lib
{
    public class frGonderimSaat : Entity
    {
        /// <summary>
        /// The time is kept as a string, so no time parsing or format check happens here.
        /// </summary>
        public string GonderimSaat { get; set; }
        public bool Aktif { get; set; }
        public int SubeId { get; set; }
    }
}
namespace Lib
{
    public class frLisans : Entity
    {
        public int KullaniciId { get; set; }
        public DateTime Tarih { get; set; }
        /// <summary>
        /// GelenLic and VerilenLic are independent strings; SKT defaults to DateTime.MinValue.
        /// </summary>
        public string GelenLic { get; set; }
        public string VerilenLic { get; set; }
        public DateTime SKT { get; set; }
        public string Aciklama { get; set; }
    }
    public class frLisansKullanici : Entity
    {
        public string Kullanici { get; set; }
        public string Parola { get; set; }
        /// <summary>
        /// Aktif defaults to false, so a newly built record is inactive until set.
        /// </summary>
        public bool Aktif { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Carries the same fields as frKullaniciLog plus Sube and Kullanici name strings, but has no
    /// Id because it does not derive from Entity.
    /// </summary>
    public class KullaniciHareketleri
    {
        public string Sube { get; set; }
        public string Kullanici { get; set; }
        public int KullaniciId { get; set; }
        public string Tablo { get; set; }
        public string Islem { get; set; }
        public DateTime Tarih { get; set; }
        public string LocalIp { get; set; }
        public int TabloId { get; set; }
        public string PcAdi { get; set; }
        public string PcKullanici { get; set; }
        public int SubeId { get; set; }
    }
    //log en detaylı new inmeden hazırlamak bu
    public class frKullaniciLog : Entity
    {
        public int KullaniciId { get; set; }
        public string Tablo { get; set; }
        public string Islem { get; set; }
        public DateTime Tarih { get; set; }
        public string LocalIp { get; set; }
        public int TabloId { get; set; }
        public string PcAdi { get; set; }
        public string PcKullanici { get; set; }
        public int SubeId { get; set; }
    }
}
namespace Lib
{
    /// <summary>
    /// Pairs receipt data (FisNo, FisId, FisTarih) with tray data (TepsiBarkod, TepsiId,
    /// UretimTarihi); nothing here links or checks the two sides.
    /// </summary>
    public class Eslesmeyenler
    {
        public DateTime UretimTarihi { get; set; }

        public string TepsiBarkod { get; set; }

        public int FisNo { get; set; }

        public DateTime FisTarih { get; set; }

        public int TepsiId { get; set; }

        public int FisId { get; set; }
    }
}
namespace Lib
{
    public class MasrafEkstre
    {
        public DateTime Tarih { get; set; }
        public decimal Tutar { get; set; }
        public string Aciklama { get; set; }
        public string Tip { get; set; }
    }
    /// <summary>
    /// Every total is a stored field. Toplam is not computed from Gelir and Gider, and Nakit plus
    /// Pos is not checked against the sales fields; for Gelir 100 and Gider 30, Toplam still reads
    /// only what was assigned.
    /// </summary>
    public class SubelerZRaporu
    {
        public int SubeId { get; set; }
        public string SubeAdi { get; set; }
        public decimal Tezgah { get; set; }
        public decimal Masa { get; set; }
        public decimal Paket { get; set; }
        public decimal Nakit { get; set; }
        public decimal Pos { get; set; }
        public int Masalar { get; set; }
        public int Paketler { get; set; }
        public int Ikramlar { get; set; }
        public decimal IkramTutari { get; set; }
        public int Iptaller { get; set; }
        public decimal IptalTutari { get; set; }
        public int AcikMasa { get; set; }
        public decimal AcikMasaTutar { get; set; }
        public decimal AcikHesap { get; set; }
        public decimal Masraf { get; set; }
        public decimal YuzdeIsk { get; set; }
        public decimal TutarIsk { get; set; }
        public decimal Gelir { get; set; }
        public decimal Gider { get; set; }
        public decimal Toplam { get; set; }

    }
    /// <summary>
    /// Tarih and Saat are both full DateTime values, so nothing here keeps the date part of one or
    /// the time part of the other.
    /// </summary>
    public class GelenTransferListModel
    {
        public DateTime Tarih { get; set; }
        public DateTime Saat { get; set; }
        public string Gonderen { get; set; }
        public int FisNo { get; set; }
        public decimal Tutar { get; set; }
    }
}
