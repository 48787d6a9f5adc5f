-- Tables of one database, as the library (001_Lib/src) and the waiters' web app (002_GarsonWeb/src)
-- read and write them. Columns are those the code's SQL names, typed from the values it writes.

CREATE TABLE [dbo].[azFirma] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaAdi] nvarchar(250),
    [Kullanici] nvarchar(250),
    [Parola] nvarchar(250),
    [Subdomain] nvarchar(250),
    [Aktif] bit,
    [Modul] int
)
GO

CREATE TABLE [dbo].[azKategori] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Kategori] nvarchar(250),
    [Resim] nvarchar(250),
    [FirmaId] int,
    [KategoriEng] nvarchar(250),
    [KategoriRus] nvarchar(250),
    [KategoriAz] nvarchar(250),
    [KategoriAr] nvarchar(250),
    [SiraNo] int,
    [Olusturma] datetime,
    [SonGuncelleme] datetime,
    [EpId] int
)
GO

CREATE TABLE [dbo].[azLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [Log] nvarchar(max),
    [FirmaId] int,
    [Islem] nvarchar(250)
)
GO

CREATE TABLE [dbo].[azMasa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Masa] nvarchar(250),
    [Salon] nvarchar(250),
    [EpId] int
)
GO

CREATE TABLE [dbo].[azUrun] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunAdi] nvarchar(250),
    [Fiyat] nvarchar(50),
    [KategoriId] int,
    [PisirmeZamani] nvarchar(250),
    [Aciklama] nvarchar(max),
    [Resim] nvarchar(250),
    [FirmaId] int,
    [UrunAdiEng] nvarchar(250),
    [UrunAdiRus] nvarchar(250),
    [UrunAdiAz] nvarchar(250),
    [UrunAdiAr] nvarchar(250),
    [AciklamaEng] nvarchar(max),
    [AciklamaRus] nvarchar(max),
    [AciklamaAz] nvarchar(max),
    [AciklamaAr] nvarchar(max),
    [Olusturma] datetime,
    [SonGuncelleme] datetime,
    [Opsiyon] bit,
    [SiraNo] int,
    [EpId] int
)
GO

CREATE TABLE [dbo].[FmPersonel] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KullaniciId] int,
    [KullaniciAdi] nvarchar(250),
    [Parola] nvarchar(250),
    [KendisineAtanan] bit,
    [Raporlar] bit,
    [PersonelAdi] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frAcilisBakiye] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SubeId] int,
    [CariId] int,
    [AcilisBorc] decimal(18,2),
    [AcilisAlacak] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frAltKategori] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AltKategori] nvarchar(250),
    [KategoriId] int,
    [SiraNo] int,
    [Aktif] bit,
    [Renk] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frApiFirma] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaAdi] nvarchar(250),
    [Gsm] nvarchar(50),
    [Parola] nvarchar(250),
    [Email] nvarchar(250),
    [SQLData] nvarchar(250),
    [SunucuAdresi] nvarchar(250),
    [SqlParola] nvarchar(250),
    [ApiYol] nvarchar(500),
    [FirmaLogo] nvarchar(500),
    [AcilisSaati] nvarchar(50),
    [Aktif] bit,
    [GosterStok] bit,
    [VeriAl] bit,
    [OtoGuncelle] bit,
    [GecmisGunSayisi] int,
    [SubeId] int,
    [SonGuncelleme] datetime
)
GO

CREATE TABLE [dbo].[frApiPushBildirim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [ExpoId] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frAracSatis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisNo] int,
    [Tarih] datetime,
    [UrunId] int,
    [Miktar] int,
    [Fiyat] decimal(18,3)
)
GO

CREATE TABLE [dbo].[frAyar] (
    [AyarAdi] nvarchar(100),
    [Cevap] nvarchar(max)
)
GO

CREATE TABLE [dbo].[frBankaHareket] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frBankaHareket] PRIMARY KEY,
    [Tutar] decimal(18,2),
    [KullaniciId] int,
    [Aciklama] nvarchar(max),
    [SubeId] int,
    [KaynakId] int,
    [HedefId] int,
    [Tarih] datetime,
    [Masraf] bit,
    [Gon] bit
)
GO

CREATE TABLE [dbo].[frBarkod] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [Barkod] nvarchar(100)
)
GO

CREATE TABLE [dbo].[frBarkodBas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunAdi] nvarchar(250),
    [Fiyat] nvarchar(50),
    [Barkod] nvarchar(100)
)
GO

CREATE TABLE [dbo].[frBesinOgeTablosu] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [Cinsi] nvarchar(250),
    [Per100g] nvarchar(50),
    [Yuzde] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frBirim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Birim] nvarchar(50),
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frBirimCevirme] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [Birim1] int,
    [Birim2] int,
    [Katsayi] decimal(18,5)
)
GO

CREATE TABLE [dbo].[frBktsGelenBildirim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BaslikId] nvarchar(100),
    [IslemiYapanGln] nvarchar(50),
    [AliciGln] nvarchar(50),
    [DokumanNo] nvarchar(100),
    [Tarih] datetime,
    [BaslikDurumu] nvarchar(100),
    [IslemTuru] nvarchar(100),
    [UrunSayisi] int,
    [GonderenFirma] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frBktsGelenBildirimDetay] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DetayId] nvarchar(100),
    [UrunKarekod] nvarchar(250),
    [UrunGtin] nvarchar(50),
    [PartiNo] nvarchar(100),
    [SeriNo] nvarchar(100),
    [UretimTarihi] datetime,
    [SKT] datetime,
    [SonIslemTuru] nvarchar(100),
    [PaletNo] nvarchar(100),
    [KoliNo] nvarchar(100),
    [Durum] nvarchar(100),
    [GelenBildirimId] int,
    [UrunId] int
)
GO

CREATE TABLE [dbo].[frCallerLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [Telefon] nvarchar(50),
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frCari] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frCari] PRIMARY KEY,
    [Tip] int,
    [Ad] nvarchar(250),
    [Kod] nvarchar(50),
    [Unvan] nvarchar(500),
    [VD] nvarchar(100),
    [VN] nvarchar(50),
    [FaturaAdresi] nvarchar(max),
    [IrsaliyeAdresi] nvarchar(max),
    [Il] nvarchar(100),
    [Ilce] nvarchar(100),
    [Gsm1] nvarchar(50),
    [Gsm2] nvarchar(50),
    [Gsm3] nvarchar(50),
    [Tel1] nvarchar(50),
    [Tel2] nvarchar(50),
    [Tel3] nvarchar(50),
    [Mail1] nvarchar(250),
    [Mail2] nvarchar(250),
    [Mail3] nvarchar(250),
    [Web] nvarchar(250),
    [Iban] nvarchar(50),
    [SubeKodu] nvarchar(50),
    [SubeAdi] nvarchar(250),
    [HesapNo] nvarchar(50),
    [Yetkili] nvarchar(250),
    [KullaniciAdi] nvarchar(250),
    [Parola] nvarchar(250),
    [Aktif] bit,
    [Adres] nvarchar(max),
    [SiraNo] int,
    [UstCari] int,
    [PosOdemeTipi] bit,
    [EkFiyatTipi] int,
    [TicaretSicilNo] nvarchar(50),
    [MersisNo] nvarchar(50),
    [VergiTipi] int,
    [Maas] decimal(18,2),
    [MaasHesabi] bit,
    [Plaka] nvarchar(50),
    [RiskLimiti] decimal(18,2),
    [SubeId] int,
    [WebSifre] nvarchar(250),
    [MasterSube] bit,
    [AcilisBorc] decimal(18,2),
    [AcilisAlacak] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frCariFiyat] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CariId] int,
    [UrunId] int,
    [Fiyat] decimal(18,3),
    [KdvDahil] bit
)
GO

CREATE TABLE [dbo].[frCariResim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CariId] int,
    [Resim] varbinary(max)
)
GO

CREATE TABLE [dbo].[frCek] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DurumId] int,
    [TipId] int,
    [CariId] int,
    [BankaId] int,
    [VadeTarih] datetime,
    [CiroTarih] datetime,
    [Tutar] decimal(18,2),
    [Keside] nvarchar(250),
    [Numara] int,
    [AlinanBanka] nvarchar(250),
    [AlinanSube] nvarchar(250),
    [CiroCariId] int,
    [AlinanTarih] datetime,
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frCekOdeme] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CekId] int,
    [Tutar] decimal(18,2),
    [Tarih] datetime,
    [Taksit] int
)
GO

CREATE TABLE [dbo].[frDara] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE [dbo].[frDepo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DepoAdi] nvarchar(250),
    [Aktif] bit,
    [Tip] int
)
GO

CREATE TABLE [dbo].[frDepoTransfer] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SubeId] int,
    [KaynakDepoId] int,
    [HedefDepoId] int,
    [Tarih] datetime,
    [KullaniciId] int,
    [UrunId] int,
    [Miktar] decimal(18,3)
)
GO

CREATE TABLE [dbo].[frDil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CultureCode] nvarchar(20)
)
GO

CREATE TABLE [dbo].[frDoviz] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Kur] decimal(18,4),
    [Aktif] bit,
    [SiraNo] int
)
GO

CREATE TABLE [dbo].[frFatura] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFatura] PRIMARY KEY,
    [SubeId] int,
    [CariId] int,
    [Tip] int,
    [EvrakTipi] int,
    [Tarih] datetime,
    [SeriNo] nvarchar(50),
    [SiraNo] nvarchar(50),
    [VadeTarihi] datetime,
    [ToplamTutar] decimal(18,2),
    [KdvDahil] bit,
    [GecikmeIslet] bit,
    [OlusturanId] int,
    [Iade] bit,
    [Sevk] bit,
    [DipIsk] int,
    [Gon] bit,
    [FaturaText] nvarchar(max),
    [Aciklama] nvarchar(max),
    [Elektronik] bit,
    [GuidNo] nvarchar(100),
    [Zarf] nvarchar(100),
    [XmlYol] nvarchar(500),
    [PdfYol] nvarchar(500)
)
GO

CREATE TABLE [dbo].[frFaturaDetay] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFaturaDetay] PRIMARY KEY,
    [FaturaId] int,
    [UrunId] int,
    [Fiyat] decimal(18,3),
    [BirimId] int,
    [Miktar] decimal(18,3),
    [Aciklama] nvarchar(max),
    [DepoId] int,
    [RafId] int,
    [Isk1] decimal(18,2),
    [Isk2] decimal(18,2),
    [Isk3] decimal(18,2),
    [TepsiBarkod] nvarchar(100),
    [KoliBarkod] nvarchar(100),
    [Parca] int,
    [AlisFatId] int,
    [KdvOran] int
)
GO

-- SP_FisEkle takes no value for Ikram, Iptal, CariId, Seri and Sira, while the code's queries test
-- them against 0 and ''; the defaults keep such rows in those queries.
CREATE TABLE [dbo].[frFis] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frFis] PRIMARY KEY,
    [SubeId] int,
    [FisNo] int,
    [UrunId] int,
    [SatisFiyat] decimal(18,3),
    [Miktar] decimal(18,3),
    [MasaId] int,
    [Tarih] datetime,
    [GarsonId] int,
    [KasiyerId] int,
    [Aciklama] nvarchar(max),
    [Kuver] int,
    [Alindi] bit,
    [Ikram] bit DEFAULT 0,
    [Iptal] bit DEFAULT 0,
    [Yazdirildi] bit,
    [CariId] int DEFAULT 0,
    [Gon] bit,
    [Seri] nvarchar(50) DEFAULT N'',
    [Sira] nvarchar(50) DEFAULT N'',
    [KdvDahil] bit,
    [OdemeId] int,
    [BolgeNo] int
)
GO

CREATE TABLE [dbo].[frFisAdisyon] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisNo] int
)
GO

CREATE TABLE [dbo].[frFisIlave] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisId] int,
    [FisNo] int,
    [UrunId] int,
    [Fiyat] decimal(18,3),
    [IlaveId] int,
    [SubeId] int,
    [Gon] bit,
    [IlaveUrunId] int,
    [Verilen] int
)
GO

CREATE TABLE [dbo].[frFisIskonto] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisNo] int,
    [Yuzde] bit,
    [SubeId] int,
    [Gon] bit,
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frFisKuver] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SubeId] int,
    [FisNo] int,
    [Kuver] int,
    [BolgeNo] int
)
GO

CREATE TABLE [dbo].[frFisTemp] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE [dbo].[frFisTemps] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisId] int,
    [FisNo] int,
    [UrunAdi] nvarchar(250),
    [Miktar] decimal(18,3),
    [Birim] nvarchar(50),
    [Fiyat] decimal(18,3),
    [Aciklama] nvarchar(max),
    [SalonMasa] nvarchar(250),
    [GarsonAdi] nvarchar(250),
    [CariAdi] nvarchar(250),
    [Ikram] bit,
    [Iptal] bit,
    [Yazdirildi] bit,
    [SiparisTarihi] datetime,
    [SilinmeTarihi] datetime,
    [SilenKasiyer] nvarchar(250),
    [Tipi] nvarchar(50),
    [LocalIp] nvarchar(50),
    [PcAdi] nvarchar(250),
    [PcKullanici] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frFitnessCari] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Aktif] bit,
    [Ad] nvarchar(250),
    [Barkod] nvarchar(100),
    [KayitTarihi] datetime
)
GO

CREATE TABLE [dbo].[frFitnessHareket] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FitnessCariId] int,
    [Miktar] int,
    [Tutar] decimal(18,2),
    [Tarih] datetime,
    [IslemTipiId] int,
    [KasiyerId] int,
    [SKT] datetime,
    [OdemeTipiId] int
)
GO

CREATE TABLE [dbo].[frGelenEfat] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [GuidNo] nvarchar(100),
    [FatNo] nvarchar(50),
    [DurumAciklama] nvarchar(max),
    [DurumKodu] nvarchar(50),
    [Tarih] datetime,
    [Cari] nvarchar(500),
    [Tutar] decimal(18,2),
    [Pk] nvarchar(250),
    [KaynakVN] nvarchar(50),
    [HedefVN] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frGonderimSaat] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [GonderimSaat] nvarchar(50),
    [Aktif] bit,
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frGorev] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Yapildi] bit,
    [Tarih] datetime,
    [YapilisTarihi] datetime,
    [Tip] nvarchar(100),
    [Aciklama] nvarchar(max),
    [Surekli] bit,
    [FirmaId] int,
    [DataAdi] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frHesapBagla] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [Teslimat] decimal(18,2),
    [Acik] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frHizliMenu] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [HizliMenu] nvarchar(250),
    [SiraNo] int,
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frIlave] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [IlaveAdi] nvarchar(250),
    [Fiyat] decimal(18,3),
    [Sabit] bit,
    [Arti] bit,
    [Eksi] bit,
    [YaziciId] int,
    [IlaveUrunId] int,
    [Limit] int
)
GO

CREATE TABLE [dbo].[frIptalSebep] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Ad] nvarchar(250),
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frKasaDevir] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] date,
    [NakitGelir] decimal(18,2),
    [NakitGider] decimal(18,2),
    [BankaGelir] decimal(18,2),
    [BankaGider] decimal(18,2),
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frKasaHareket] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frKasaHareket] PRIMARY KEY,
    [Tarih] datetime,
    [KullaniciId] int,
    [Tutar] decimal(18,2),
    [Aciklama] nvarchar(max),
    [OdemeTipiId] int,
    [IsGiris] bit,
    [FisTipiId] int,
    [KaynakId] int,
    [SubeId] int,
    [Gon] bit
)
GO

CREATE TABLE [dbo].[frKategori] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Kategori] nvarchar(250),
    [SiraNo] int,
    [Aktif] bit,
    [Renk] nvarchar(50),
    [GarsonGormesin] bit,
    [ResimId] int
)
GO

CREATE TABLE [dbo].[frKategoriResim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KategoriId] int,
    [Resim] varbinary(max)
)
GO

CREATE TABLE [dbo].[frKdv] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Oran] int,
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frKoli] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Barkod] nvarchar(100),
    [DepoId] int,
    [SubeId] int,
    [Tarih] datetime
)
GO

CREATE TABLE [dbo].[frKoliDetay] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KoliId] int,
    [TepsiId] int
)
GO

CREATE TABLE [dbo].[frKullanici] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Ad] nvarchar(250),
    [Parola] nvarchar(250),
    [YetkiTipi] int,
    [Aktif] bit,
    [AcilisForm] int,
    [DilTercih] int,
    [SubeId] int,
    [KartNo] nvarchar(100),
    [IptalSuresi] int,
    [HesapAlabilir] bit,
    [Maas] decimal(18,2),
    [MaasTipi] int,
    [Gorevi] nvarchar(250),
    [GirisTarihi] datetime,
    [CikisTarihi] datetime,
    [IzinGunu] int,
    [Telefon] nvarchar(50),
    [Gsm] nvarchar(50),
    [Mail] nvarchar(250),
    [Adres] nvarchar(max),
    [TcNo] nvarchar(50),
    [SigortaNo] nvarchar(50),
    [BedenOlcusu] nvarchar(50),
    [AyakOlcusu] nvarchar(50),
    [Aciklama] nvarchar(max),
    [DepoId] int,
    [KuverFaiz] int,
    [Resim] varbinary(max)
)
GO

CREATE TABLE [dbo].[frKullaniciLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KullaniciId] int,
    [Tablo] nvarchar(250),
    [Islem] nvarchar(max),
    [Tarih] datetime,
    [LocalIp] nvarchar(50),
    [TabloId] int,
    [PcAdi] nvarchar(250),
    [PcKullanici] nvarchar(250),
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frKullaniciYetki] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [YetkiAdi] nvarchar(100),
    [KullaniciId] int,
    [Okuma] bit,
    [Yazma] bit
)
GO

CREATE TABLE [dbo].[frLisans] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KullaniciId] int,
    [Tarih] datetime,
    [GelenLic] nvarchar(max),
    [VerilenLic] nvarchar(max),
    [SKT] datetime,
    [Aciklama] nvarchar(max)
)
GO

CREATE TABLE [dbo].[frLisansKullanici] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Kullanici] nvarchar(250),
    [Parola] nvarchar(250),
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frListCari] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CariId] int,
    [Bakiye] decimal(18,2),
    [BorcBakiye] decimal(18,2),
    [AlacakBakiye] decimal(18,2),
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frListCariMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [CariAdi] nvarchar(250),
    [CariId] int,
    [Bakiye] decimal(18,2),
    [BorcBakiye] decimal(18,2),
    [AlacakBakiye] decimal(18,2),
    [SubeId] int,
    [Tip] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frListKasaMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Tarih] datetime,
    [Kaynak] nvarchar(250),
    [Hedef] nvarchar(250),
    [Tutar] decimal(18,2),
    [GGTip] nvarchar(50),
    [Aciklama] nvarchar(max),
    [ParaTipi] nvarchar(50),
    [TutarString] nvarchar(50),
    [Sira] int,
    [Saat] nvarchar(50),
    [icon] nvarchar(100),
    [renk] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frListVarliklar] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Sira] int,
    [icon] nvarchar(100),
    [Ad] nvarchar(250),
    [Bakiye] decimal(18,2),
    [BakiyeStr] nvarchar(50),
    [Yuzde] nvarchar(50),
    [YuzdeStr] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Detay] nvarchar(max),
    [Form] nvarchar(250),
    [Tarih] datetime,
    [Kullanici] int,
    [Islem] nvarchar(250),
    [Exc] nvarchar(max),
    [FirmaAdi] nvarchar(250),
    [LocalIp] nvarchar(50),
    [SubeId] int,
    [SubeAdi] nvarchar(250),
    [FirmaId] int
)
GO

CREATE TABLE [dbo].[frMasa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Masa] nvarchar(250),
    [SalonId] int,
    [Yukseklik] int,
    [Genislik] int,
    [SubeId] int,
    [Gon] bit,
    [Aktif] bit,
    [GeciciAd] nvarchar(250),
    [Kilitli] bit,
    [DurumId] int,
    [AtananGarsonId] int,
    [Kuversiz] bit
)
GO

CREATE TABLE [dbo].[frMasaTasiLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EskiMasaId] int,
    [YeniMasaId] int,
    [EskiFisNo] int,
    [YeniFisNo] int,
    [Aciklama] nvarchar(max)
)
GO

CREATE TABLE [dbo].[frMasrafTipi] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MasrafTipi] nvarchar(250),
    [Aktif] bit
)
GO

-- VT.MenuTamamla inserts rows without a column list: the columns after Id stay in this order.
CREATE TABLE [dbo].[frMenu] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Menu] nvarchar(250),
    [UserId] int,
    [Durum] bit
)
GO

CREATE TABLE [dbo].[frOdeme] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frOdeme] PRIMARY KEY,
    [OdemeTipiId] int,
    [Tutar] decimal(18,2),
    [Tarih] datetime,
    [FisNo] int,
    [DovizTipiId] int,
    [SubeId] int,
    [Gon] bit,
    [CariId] int,
    [BolgeNo] int
)
GO

CREATE TABLE [dbo].[frOmniSatis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisNo] int,
    [document_number] int,
    [long_id] nvarchar(100),
    [shift_document_number] int,
    [short_id] nvarchar(100)
)
GO

CREATE TABLE [dbo].[frOtelBonus] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Aktif] bit,
    [SubeId] int,
    [KonakTarih] datetime,
    [Miktar] int,
    [OdaId] int,
    [UrunId] int,
    [Onaylandi] bit,
    [OnayTarih] datetime,
    [GarsonId] int,
    [MasaId] int,
    [FisNo] int
)
GO

CREATE TABLE [dbo].[frPaketFis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisNo] int,
    [SiparisNot] nvarchar(max),
    [CariId] int,
    [OdemeTipiId] int,
    [PaketciId] int,
    [SubeId] int,
    [Gon] bit,
    [GonderimSaatId] int,
    [GonderimTarihi] datetime,
    [GelAl] bit,
    [Gonderildi] bit
)
GO

CREATE TABLE [dbo].[frPersonelHakedis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [AyId] int,
    [CariId] int,
    [Tahakkuk] decimal(18,2),
    [Odeme] decimal(18,2),
    [BankaId] int,
    [BankaOdeme] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frPlasiyerServis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Servis] nvarchar(250),
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frPlasiyerSira] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PlasiyerId] int,
    [CariId] int,
    [SiraNo] int
)
GO

CREATE TABLE [dbo].[frQrSiparis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MasaId] int,
    [UrunId] int,
    [Aciklama] nvarchar(max),
    [Miktar] int,
    [Onaylandi] bit,
    [Vazgecildi] bit,
    [Tarih] datetime,
    [OnayTarih] datetime
)
GO

CREATE TABLE [dbo].[frRaf] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RafAdi] nvarchar(250),
    [Aktif] bit
)
GO

CREATE TABLE [dbo].[frReceteDetay] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [OrjUrunId] int,
    [OrjMiktar] decimal(18,3),
    [OrjBirimId] int,
    [KullanilanUrunId] int,
    [KullanilanMiktar] decimal(18,3),
    [KullanilanBirimId] int
)
GO

CREATE TABLE [dbo].[frRezervasyon] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MasaId] int,
    [Tarih] datetime,
    [AdSoyad] nvarchar(250),
    [Telefon] nvarchar(50),
    [Aciklama] nvarchar(max),
    [KullaniciId] int,
    [Aktif] bit,
    [OlusturmaTarihi] datetime,
    [GirisTarihi] nvarchar(50),
    [GirisSaati] nvarchar(50),
    [CikisTarihi] nvarchar(50),
    [CikisSaati] nvarchar(50),
    [Kat] nvarchar(50),
    [Oda] nvarchar(50),
    [Seziya] nvarchar(50),
    [Pin] nvarchar(50)
)
GO

CREATE TABLE [dbo].[frSalon] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Salon] nvarchar(250),
    [Tip] int,
    [SiraNo] int,
    [SubeId] int,
    [Gon] bit,
    [GarsonGormesin] bit,
    [Otel] bit
)
GO

CREATE TABLE [dbo].[frSayfaLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Tarih] datetime,
    [Sayfa] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frSayim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [UrunId] int,
    [EskiMiktar] decimal(18,3),
    [YeniMiktar] decimal(18,3),
    [SubeId] int,
    [Gon] bit
)
GO

CREATE TABLE [dbo].[frSevkiyat] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [CariId] int,
    [PlasiyerId] int,
    [ServisId] int,
    [UrunId] int,
    [KdvDurumu] bit,
    [Fiyat] decimal(18,3),
    [Miktar] decimal(18,3),
    [Iade] decimal(18,3),
    [Tahsilat] decimal(18,2),
    [CekTahsilat] decimal(18,2),
    [BankaTahsilat] decimal(18,2),
    [IrsaliyeSeri] nvarchar(50),
    [IrsaliyeSira] nvarchar(50),
    [FaturaSeri] nvarchar(50),
    [FaturaSira] nvarchar(50),
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frSmsLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [CariId] int,
    [KullaniciId] int,
    [Telefon] nvarchar(50),
    [Mesaj] nvarchar(max),
    [SmsKimlik] nvarchar(250),
    [Tipi] nvarchar(50),
    [Iletildi] bit
)
GO

CREATE TABLE [dbo].[frSubeFiyat] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [TezgahFiyat] decimal(18,3),
    [MasaFiyat] decimal(18,3),
    [PaketFiyat] decimal(18,3),
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frSubeKodsuzList] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [Tip] nvarchar(50),
    [TipDetay] nvarchar(250),
    [Kod] nvarchar(100),
    [Ad] nvarchar(250),
    [SubeId] int
)
GO

CREATE TABLE [dbo].[frTabletAdisyon] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisNo] int,
    [Yazdirildi] bit
)
GO

CREATE TABLE [dbo].[frTabletMutfak] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FisId] int,
    [FisNo] int,
    [Miktar] decimal(18,3),
    [Aciklama] nvarchar(max),
    [Masa] nvarchar(250),
    [Salon] nvarchar(250),
    [SalonMasa] nvarchar(250),
    [Birim] nvarchar(50),
    [UrunAdi] nvarchar(250),
    [Garson] nvarchar(250),
    [Iptal] bit,
    [Yazici] nvarchar(250),
    [YaziciId] int,
    [Yazdirildi] bit,
    [Onaylandi] bit
)
GO

CREATE TABLE [dbo].[frTepsi] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [BirimId] int,
    [Miktar] decimal(18,3),
    [Barkod] nvarchar(100),
    [SKT] datetime,
    [DepoId] int,
    [SubeId] int,
    [Tarih] datetime,
    [FisId] int,
    [FisNo] int,
    [Ihracat] bit
)
GO

CREATE TABLE [dbo].[frUretim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [UrunId] int,
    [Miktar] decimal(18,3),
    [Fire] decimal(18,3),
    [OlusturanId] int,
    [Personel] decimal(18,3),
    [Kalan] decimal(18,3),
    [SubeId] int,
    [Gon] bit
)
GO

CREATE TABLE [dbo].[frUrun] (
    [Id] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_frUrun] PRIMARY KEY,
    [UrunAdi] nvarchar(250),
    [TezgahFiyat] decimal(18,3),
    [MasaFiyat] decimal(18,3),
    [PaketFiyat] decimal(18,3),
    [OzelFiyat1] decimal(18,3),
    [OzelFiyat2] decimal(18,3),
    [OzelFiyat3] decimal(18,3),
    [KategoriId] int,
    [AltKategoriId] int,
    [BirimId] int,
    [Aktif] bit,
    [Pos] bit,
    [YaziciId] int,
    [KdvId] int,
    [Tipi] int,
    [UrunKodu] nvarchar(100),
    [SiraNo] int,
    [MinSeviye] decimal(18,3),
    [MaxSeviye] decimal(18,3),
    [TeraziGrup] int,
    [Tartim] bit,
    [PluNo] int,
    [Sevkiyat] bit,
    [SevkiyatFiyati] decimal(18,3),
    [Uretim] bit,
    [HizliMenuId] int,
    [RafOmru] int,
    [KatSayi] decimal(18,3),
    [PisirmeFiresi] decimal(18,3),
    [EkFiyat1] decimal(18,3),
    [EkFiyat2] decimal(18,3),
    [EkFiyat3] decimal(18,3),
    [EkFiyat4] decimal(18,3),
    [EkFiyat5] decimal(18,3),
    [EkFiyat6] decimal(18,3),
    [SatistaMiktarSor] bit,
    [AramadaGizle] bit,
    [SaklamaDerecesi] int,
    [PisirmeFiresiSube] decimal(18,3),
    [SatistanUretim] bit,
    [UrunAdiEng] nvarchar(250),
    [BarkoddaGizle] bit,
    [Gs1] nvarchar(100),
    [Icindekiler] nvarchar(max),
    [AlerjiUyarisi] nvarchar(max),
    [DepolamaKosullari] nvarchar(max),
    [TuketimOnerisi] nvarchar(max),
    [Per] nvarchar(100),
    [GDAPer] nvarchar(100),
    [BesinOgeBaslik] nvarchar(250),
    [Tarif] nvarchar(max),
    [IlaveZorunlu] bit,
    [Sureli] bit,
    [Kuversiz] bit,
    [OtelBonusId] int,
    [Setli] bit,
    [ResimId] int
)
GO

CREATE TABLE [dbo].[frUrunResim] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UrunId] int,
    [Resim] varbinary(max)
)
GO

CREATE TABLE [dbo].[frYazici] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [YaziciAdi] nvarchar(250),
    [Aktif] bit,
    [YaziciYolu] nvarchar(500)
)
GO

CREATE TABLE [dbo].[frYetki] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [YetkiTipi] nvarchar(100)
)
GO

CREATE TABLE [dbo].[frZAcikHesapSatislarMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tarih] datetime,
    [CariAdi] nvarchar(250),
    [UrunAdi] nvarchar(250),
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZCariGelirlerMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tarih] datetime,
    [CariAdi] nvarchar(250),
    [Tip] nvarchar(50),
    [Aciklama] nvarchar(max),
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZCariGiderlerMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tarih] datetime,
    [CariAdi] nvarchar(250),
    [Aciklama] nvarchar(max),
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZGarsonFaiz] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Garson] nvarchar(250),
    [Toplam] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZGarsonMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Garson] nvarchar(250),
    [Sayi] int,
    [Tutar] decimal(18,2),
    [Oran] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZGelirlerMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [SiraNo] int,
    [Tip] nvarchar(100),
    [Tutar] decimal(18,2),
    [Oran] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZIptalIkramMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tarih] datetime,
    [Tip] nvarchar(50),
    [UrunAdi] nvarchar(250),
    [SalonMasa] nvarchar(250),
    [GarsonAdi] nvarchar(250),
    [KasiyerAdi] nvarchar(250),
    [Aciklama] nvarchar(max),
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZKategoriCirolarMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Kategori] nvarchar(250),
    [Tutar] decimal(18,2),
    [Oran] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZKuverMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tarih] datetime,
    [FisNo] int,
    [Kuver] int,
    [Garson] nvarchar(250),
    [SalonMasa] nvarchar(250),
    [Aciklama] nvarchar(max)
)
GO

CREATE TABLE [dbo].[frZMasalarSatis] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Masa] nvarchar(250),
    [Sayi] int,
    [Toplam] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZMasrafDetaylarMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tarih] datetime,
    [Tip] nvarchar(50),
    [MasrafTipi] nvarchar(250),
    [Aciklama] nvarchar(max),
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Tezgah] decimal(18,2),
    [Masa] decimal(18,2),
    [Paket] decimal(18,2),
    [Iskonto] decimal(18,2),
    [Toplam] decimal(18,2),
    [CiroFis] decimal(18,2),
    [FisSayisi] int,
    [IptalSayisi] int,
    [IptalTutari] decimal(18,2),
    [AcikFisSayisi] int,
    [AcikFisTutari] decimal(18,2),
    [Masraf] decimal(18,2),
    [AcikHesap] decimal(18,2),
    [CariNakitGelir] decimal(18,2),
    [CariBankaGelir] decimal(18,2),
    [CariGider] decimal(18,2),
    [NakitGelir] decimal(18,2),
    [NakitGider] decimal(18,2),
    [NakitKalan] decimal(18,2),
    [IkramSayisi] int,
    [IkramToplam] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZPaketciRaporuMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [Paketci] nvarchar(250),
    [Sayi] int,
    [Tutar] decimal(18,2),
    [Nakit] decimal(18,2),
    [Kart] decimal(18,2)
)
GO

CREATE TABLE [dbo].[frZSilinenFisMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [FisId] int,
    [FisNo] int,
    [UrunAdi] nvarchar(250),
    [Miktar] decimal(18,3),
    [Birim] nvarchar(50),
    [Fiyat] decimal(18,3),
    [Aciklama] nvarchar(max),
    [SalonMasa] nvarchar(250),
    [GarsonAdi] nvarchar(250),
    [CariAdi] nvarchar(250),
    [Ikram] bit,
    [Iptal] bit,
    [Yazdirildi] bit,
    [SiparisTarihi] datetime,
    [SilinmeTarihi] datetime,
    [SilenKasiyer] nvarchar(250),
    [Tipi] nvarchar(50),
    [LocalIp] nvarchar(50),
    [PcAdi] nvarchar(250),
    [PcKullanici] nvarchar(250)
)
GO

CREATE TABLE [dbo].[frZStokHareket] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [UrunAdi] nvarchar(250),
    [Tip] nvarchar(50),
    [Miktar] decimal(18,3)
)
GO

CREATE TABLE [dbo].[frZUrunler] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [UrunAdi] nvarchar(250),
    [Kategori] nvarchar(250),
    [Fiyat] decimal(18,3),
    [Stok] decimal(18,3)
)
GO

CREATE TABLE [dbo].[frZUrunSatisDetaylarMobil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmaId] int,
    [Bas] datetime,
    [Bit] datetime,
    [UrunAdi] nvarchar(250),
    [Birim] nvarchar(50),
    [Miktar] decimal(18,3),
    [Tutar] decimal(18,2)
)
GO

CREATE TABLE [dbo].[Kullanici] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KullaniciAdi] nvarchar(250),
    [Sifre] nvarchar(250),
    [AdSoyad] nvarchar(250)
)
GO

CREATE TABLE [dbo].[KullaniciIliskiliVeritabani] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [KullaniciID] int,
    [Dashboard] bit
)
GO

-- Bilgi.MnKategori reads this table into azKategori.
CREATE TABLE [dbo].[mnKategori] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Kategori] nvarchar(250),
    [Resim] nvarchar(250),
    [FirmaId] int,
    [KategoriEng] nvarchar(250),
    [KategoriRus] nvarchar(250),
    [KategoriAz] nvarchar(250),
    [KategoriAr] nvarchar(250),
    [SiraNo] int,
    [Olusturma] datetime,
    [SonGuncelleme] datetime,
    [EpId] int
)
GO

CREATE TABLE [dbo].[wbDemoTalebi] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tarih] datetime,
    [AdSoyad] nvarchar(250),
    [FirmaAdi] nvarchar(250),
    [Email] nvarchar(250),
    [Telefon] nvarchar(50)
)
GO
