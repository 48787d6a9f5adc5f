-- Accounts (frCari): their balances (dbo.getCariBakiye) and the cached list of them (frListCari),
-- the account lists, the invoices of an account and the shipments (frSevkiyat). Parameters are named
-- as the callers pass them; result columns are those their models read.
--
-- An account's balance in a branch is what it owes the branch: its opening balance (frAcilisBakiye,
-- AcilisBorc less AcilisAlacak) and, on the debit side (Borc), a sale invoice or a purchase return,
-- a receipt line sold to it (not cancelled, not complimentary, not yet on an invoice: empty Seri
-- and Sira), money paid to it from the cash box (frKasaHareket KaynakId, FisTipiId 2, 3 or 8, as
-- VT.KasaHareketleri reads them) or into it at the bank (frBankaHareket HedefId), money taken into
-- the cash box through it (frKasaHareket OdemeTipiId) and, for a payment type of the branch (Tip 5,
-- SubeKodu the branch's code), the receipts paid with it (frOdeme OdemeTipiId); on the credit side
-- (Alacak), a purchase invoice or a sale return, the discounts on its receipts, money taken from it
-- into the cash box (cash it paid on a receipt too, SP_OdemeAlWithTarih) or paid out through it,
-- and money sent from it at the bank (frBankaHareket KaynakId).
-- Besides frFisIskonto, these are the tables whose trg_ListCari_* triggers refresh frListCari.

-- VT.ListSevkiyat (@Tip 1), sp_BakiyeCek, sp_BakiyeCekDetayli, sp_ListCariYenileTek: an account's
-- balance in a branch from its movements dated @Bas to @Bit, its opening balance included. @Tip 1
-- gives the balance (Borc - Alacak), 2 the debit side alone, 3 the credit side.
CREATE FUNCTION [dbo].[getCariBakiye] (@CariId int, @Bas datetime, @Bit datetime, @SubeId int, @SubeKod nvarchar(50), @Tip int)
RETURNS decimal(18,2)
AS
BEGIN
    DECLARE @Borc decimal(18,2), @Alacak decimal(18,2)
    SELECT @Borc = ISNULL(SUM(AcilisBorc), 0), @Alacak = ISNULL(SUM(AcilisAlacak), 0)
    FROM [dbo].[frAcilisBakiye] WHERE CariId = @CariId AND SubeId = @SubeId

    SELECT @Borc = @Borc + ISNULL(SUM(CASE WHEN (Tip = 2 AND ISNULL(Iade, 0) = 0) OR (Tip <> 2 AND Iade = 1) THEN ToplamTutar ELSE 0 END), 0),
           @Alacak = @Alacak + ISNULL(SUM(CASE WHEN (Tip = 2 AND ISNULL(Iade, 0) = 0) OR (Tip <> 2 AND Iade = 1) THEN 0 ELSE ToplamTutar END), 0)
    FROM [dbo].[frFatura] WHERE CariId = @CariId AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit

    SELECT @Borc = @Borc + ISNULL(SUM(SatisFiyat * Miktar), 0)
    FROM [dbo].[frFis] WHERE CariId = @CariId AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit
        AND ISNULL(Iptal, 0) = 0 AND ISNULL(Ikram, 0) = 0 AND ISNULL(Seri, '') = '' AND ISNULL(Sira, '') = ''
    SELECT @Alacak = @Alacak + ISNULL(SUM(Tutar), 0)
    FROM [dbo].[frFisIskonto] WHERE SubeId = @SubeId AND FisNo IN (SELECT FisNo FROM [dbo].[frFis]
        WHERE CariId = @CariId AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit
        AND ISNULL(Iptal, 0) = 0 AND ISNULL(Seri, '') = '' AND ISNULL(Sira, '') = '')

    IF EXISTS (SELECT Id FROM [dbo].[frCari] WHERE Id = @CariId AND Tip = 5 AND SubeKodu = @SubeKod)
        SELECT @Borc = @Borc + ISNULL(SUM(Tutar), 0)
        FROM [dbo].[frOdeme] WHERE OdemeTipiId = @CariId AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit

    SELECT @Borc = @Borc + ISNULL(SUM(CASE WHEN IsGiris = 1 THEN 0 ELSE Tutar END), 0),
           @Alacak = @Alacak + ISNULL(SUM(CASE WHEN IsGiris = 1 THEN Tutar ELSE 0 END), 0)
    FROM [dbo].[frKasaHareket] WHERE KaynakId = @CariId AND FisTipiId IN (2, 3, 8) AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit
    SELECT @Borc = @Borc + ISNULL(SUM(CASE WHEN IsGiris = 1 THEN Tutar ELSE 0 END), 0),
           @Alacak = @Alacak + ISNULL(SUM(CASE WHEN IsGiris = 1 THEN 0 ELSE Tutar END), 0)
    FROM [dbo].[frKasaHareket] WHERE OdemeTipiId = @CariId AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit

    SELECT @Borc = @Borc + ISNULL(SUM(CASE WHEN HedefId = @CariId THEN Tutar ELSE 0 END), 0),
           @Alacak = @Alacak + ISNULL(SUM(CASE WHEN KaynakId = @CariId THEN Tutar ELSE 0 END), 0)
    FROM [dbo].[frBankaHareket] WHERE (HedefId = @CariId OR KaynakId = @CariId) AND SubeId = @SubeId AND Tarih BETWEEN @Bas AND @Bit

    RETURN CASE @Tip WHEN 2 THEN @Borc WHEN 3 THEN @Alacak ELSE @Borc - @Alacak END
END
GO

-- VT.CariBilgiBakiyeli (and the statements built on it): the account with its opening debit (AB)
-- and credit (AA) in the branch and its balance (Bakiye) from its movements dated @bas to @bit.
CREATE PROCEDURE [dbo].[sp_BakiyeCek]
    @cariId int,
    @subeId int,
    @subeKod nvarchar(50),
    @bas datetime,
    @bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.*,
        ISNULL((SELECT SUM(AcilisBorc) FROM [dbo].[frAcilisBakiye] WHERE CariId = c.Id AND SubeId = @subeId), 0) AS AB,
        ISNULL((SELECT SUM(AcilisAlacak) FROM [dbo].[frAcilisBakiye] WHERE CariId = c.Id AND SubeId = @subeId), 0) AS AA,
        [dbo].[getCariBakiye](c.Id, @bas, @bit, @subeId, @subeKod, 1) AS Bakiye
    FROM [dbo].[frCari] c WHERE c.Id = @cariId
END
GO

-- VT.CariBilgiBakiyeliDetayli: the same with the balance in detail, AB being its whole debit side
-- and AA its whole credit side, the opening balance included.
CREATE PROCEDURE [dbo].[sp_BakiyeCekDetayli]
    @cariId int,
    @subeId int,
    @subeKod nvarchar(50),
    @bas datetime,
    @bit datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.*,
        [dbo].[getCariBakiye](c.Id, @bas, @bit, @subeId, @subeKod, 2) AS AB,
        [dbo].[getCariBakiye](c.Id, @bas, @bit, @subeId, @subeKod, 3) AS AA,
        [dbo].[getCariBakiye](c.Id, @bas, @bit, @subeId, @subeKod, 1) AS Bakiye
    FROM [dbo].[frCari] c WHERE c.Id = @cariId
END
GO

-- VT.CariListYenileTek, and the trg_ListCari_* triggers through sp_ListCariYenileHesaplar: the
-- account's cached balance in the branch (its frListCari row, one per account and branch) made
-- again from all its movements. Returns 1.
CREATE PROCEDURE [dbo].[sp_ListCariYenileTek]
    @SubeId int,
    @Kod nvarchar(50),
    @CariId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Bakiye decimal(18,2), @Borc decimal(18,2), @Alacak decimal(18,2)
    SET @Bakiye = [dbo].[getCariBakiye](@CariId, '19000101', '99991231', @SubeId, @Kod, 1)
    SET @Borc = [dbo].[getCariBakiye](@CariId, '19000101', '99991231', @SubeId, @Kod, 2)
    SET @Alacak = [dbo].[getCariBakiye](@CariId, '19000101', '99991231', @SubeId, @Kod, 3)
    IF EXISTS (SELECT Id FROM [dbo].[frListCari] WHERE CariId = @CariId AND SubeId = @SubeId)
        UPDATE [dbo].[frListCari] SET Bakiye = @Bakiye, BorcBakiye = @Borc, AlacakBakiye = @Alacak
        WHERE CariId = @CariId AND SubeId = @SubeId
    ELSE
        INSERT INTO [dbo].[frListCari] (CariId, SubeId, Bakiye, BorcBakiye, AlacakBakiye)
        VALUES (@CariId, @SubeId, @Bakiye, @Borc, @Alacak)
    SELECT 1
END
GO

-- VT.CariListYenile: every account's cached balance in the branch made again. Returns how many.
CREATE PROCEDURE [dbo].[sp_ListCariYenile]
    @SubeId int,
    @Kod nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM [dbo].[frListCari] WHERE SubeId = @SubeId
    INSERT INTO [dbo].[frListCari] (CariId, SubeId, Bakiye, BorcBakiye, AlacakBakiye)
    SELECT c.Id, @SubeId,
        [dbo].[getCariBakiye](c.Id, '19000101', '99991231', @SubeId, @Kod, 1),
        [dbo].[getCariBakiye](c.Id, '19000101', '99991231', @SubeId, @Kod, 2),
        [dbo].[getCariBakiye](c.Id, '19000101', '99991231', @SubeId, @Kod, 3)
    FROM [dbo].[frCari] c
    SELECT @@ROWCOUNT
END
GO

-- VT.ListCari: the accounts of one type (@CariTip) that are active (@AcikHesapTip 1) or not (0),
-- each with its cached balance in the branch (0 without a frListCari row).
CREATE PROCEDURE [dbo].[sp_ListCariYeni]
    @CariTip int,
    @AcikHesapTip int,
    @SubeId int,
    @SubeKodu nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT c.*, ISNULL(l.Bakiye, 0) AS Bakiye
    FROM [dbo].[frCari] c
    LEFT JOIN [dbo].[frListCari] l ON l.CariId = c.Id AND l.SubeId = @SubeId
    WHERE c.Tip = @CariTip AND ISNULL(c.Aktif, 0) = @AcikHesapTip
    ORDER BY c.SiraNo, c.Ad
END
GO

-- Ekle.Cari: saves an account (a new one when @Id is 0) and returns its Id. It takes the account
-- as Ekle.Cari hands it, every member of frCari; the balance members (AB, AA, Bakiye,
-- DevirBakiye), the picture, OdemeTipi, SiparisNot and Tarih are read, not stored.
CREATE PROCEDURE [dbo].[sp_EkleCari]
    @Id int = 0, @Ad nvarchar(250) = NULL, @Kod nvarchar(50) = NULL, @Unvan nvarchar(500) = NULL,
    @VD nvarchar(100) = NULL, @VN nvarchar(50) = NULL, @FaturaAdresi nvarchar(max) = NULL,
    @IrsaliyeAdresi nvarchar(max) = NULL, @Il nvarchar(100) = NULL, @Ilce nvarchar(100) = NULL,
    @Gsm1 nvarchar(50) = NULL, @Gsm2 nvarchar(50) = NULL, @Gsm3 nvarchar(50) = NULL,
    @Tel1 nvarchar(50) = NULL, @Tel2 nvarchar(50) = NULL, @Tel3 nvarchar(50) = NULL,
    @Mail1 nvarchar(250) = NULL, @Mail2 nvarchar(250) = NULL, @Mail3 nvarchar(250) = NULL,
    @Web nvarchar(250) = NULL, @Iban nvarchar(50) = NULL, @SubeKodu nvarchar(50) = NULL,
    @SubeAdi nvarchar(250) = NULL, @HesapNo nvarchar(50) = NULL, @Yetkili nvarchar(250) = NULL,
    @KullaniciAdi nvarchar(250) = NULL, @Parola nvarchar(250) = NULL, @Tip int = 0, @Aktif bit = 1,
    @Adres nvarchar(max) = NULL, @SiraNo int = 0, @UstCari int = 0, @PosOdemeTipi bit = 0,
    @EkFiyatTipi int = 0, @TicaretSicilNo nvarchar(50) = NULL, @MersisNo nvarchar(50) = NULL,
    @VergiTipi int = 0, @Maas decimal(18,2) = 0, @MaasHesabi bit = 0, @Plaka nvarchar(50) = NULL,
    @RiskLimiti decimal(18,2) = 0, @SubeId int = 0, @WebSifre nvarchar(250) = NULL, @MasterSube bit = 0,
    @Resim varbinary(max) = NULL, @AB decimal(18,2) = 0, @AA decimal(18,2) = 0, @Bakiye decimal(18,2) = 0,
    @DevirBakiye decimal(18,2) = 0, @OdemeTipi nvarchar(250) = NULL, @SiparisNot nvarchar(max) = NULL,
    @Tarih datetime = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF @Id > 0
        UPDATE [dbo].[frCari] SET Ad = @Ad, Kod = @Kod, Unvan = @Unvan, VD = @VD, VN = @VN,
            FaturaAdresi = @FaturaAdresi, IrsaliyeAdresi = @IrsaliyeAdresi, Il = @Il, Ilce = @Ilce,
            Gsm1 = @Gsm1, Gsm2 = @Gsm2, Gsm3 = @Gsm3, Tel1 = @Tel1, Tel2 = @Tel2, Tel3 = @Tel3,
            Mail1 = @Mail1, Mail2 = @Mail2, Mail3 = @Mail3, Web = @Web, Iban = @Iban, SubeKodu = @SubeKodu,
            SubeAdi = @SubeAdi, HesapNo = @HesapNo, Yetkili = @Yetkili, KullaniciAdi = @KullaniciAdi,
            Parola = @Parola, Tip = @Tip, Aktif = @Aktif, Adres = @Adres, SiraNo = @SiraNo, UstCari = @UstCari,
            PosOdemeTipi = @PosOdemeTipi, EkFiyatTipi = @EkFiyatTipi, TicaretSicilNo = @TicaretSicilNo,
            MersisNo = @MersisNo, VergiTipi = @VergiTipi, Maas = @Maas, MaasHesabi = @MaasHesabi,
            Plaka = @Plaka, RiskLimiti = @RiskLimiti, SubeId = @SubeId, WebSifre = @WebSifre, MasterSube = @MasterSube
        WHERE Id = @Id
    ELSE
    BEGIN
        INSERT INTO [dbo].[frCari] (Ad, Kod, Unvan, VD, VN, FaturaAdresi, IrsaliyeAdresi, Il, Ilce, Gsm1, Gsm2, Gsm3,
            Tel1, Tel2, Tel3, Mail1, Mail2, Mail3, Web, Iban, SubeKodu, SubeAdi, HesapNo, Yetkili, KullaniciAdi, Parola,
            Tip, Aktif, Adres, SiraNo, UstCari, PosOdemeTipi, EkFiyatTipi, TicaretSicilNo, MersisNo, VergiTipi, Maas,
            MaasHesabi, Plaka, RiskLimiti, SubeId, WebSifre, MasterSube)
        VALUES (@Ad, @Kod, @Unvan, @VD, @VN, @FaturaAdresi, @IrsaliyeAdresi, @Il, @Ilce, @Gsm1, @Gsm2, @Gsm3,
            @Tel1, @Tel2, @Tel3, @Mail1, @Mail2, @Mail3, @Web, @Iban, @SubeKodu, @SubeAdi, @HesapNo, @Yetkili, @KullaniciAdi, @Parola,
            @Tip, @Aktif, @Adres, @SiraNo, @UstCari, @PosOdemeTipi, @EkFiyatTipi, @TicaretSicilNo, @MersisNo, @VergiTipi, @Maas,
            @MaasHesabi, @Plaka, @RiskLimiti, @SubeId, @WebSifre, @MasterSube)
        SET @Id = SCOPE_IDENTITY()
    END
    SELECT @Id
END
GO

-- VT.ListCariFaturaModel: the account's invoices in the branch dated @TarihBas to @TarihBit.
CREATE PROCEDURE [dbo].[sp_CariFaturaModel]
    @TarihBas datetime,
    @TarihBit datetime,
    @SubeId int,
    @CariId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.*, c.Ad AS Cari FROM [dbo].[frFatura] f
    INNER JOIN [dbo].[frCari] c ON c.Id = f.CariId
    WHERE f.CariId = @CariId AND f.SubeId = @SubeId AND f.Tarih BETWEEN @TarihBas AND @TarihBit
    ORDER BY f.Tarih
END
GO

-- VT.ListSevkiyat: the branch's shipment rows dated @TarihBas to @TarihBit with the names of their
-- customer, product, unit, sales rep and service, the product's VAT rate and the rep's visiting
-- order for the customer (SiraNo, 0 when unset).
CREATE PROCEDURE [dbo].[sp_ListSevkiyat]
    @TarihBas datetime,
    @TarihBit datetime,
    @SubeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT s.*, c.Ad AS Cari, u.UrunAdi AS Urun, b.Birim, u.BirimId, ISNULL(kd.Oran, 0) AS KdvOran,
        k.Ad AS PlasiyerAdi, sv.Servis, u.SiraNo AS UrunSiraNo, u.TezgahFiyat,
        ISNULL((SELECT TOP 1 ps.SiraNo FROM [dbo].[frPlasiyerSira] ps WHERE ps.CariId = s.CariId AND ps.PlasiyerId = s.PlasiyerId), 0) AS SiraNo
    FROM [dbo].[frSevkiyat] s
    INNER JOIN [dbo].[frCari] c ON c.Id = s.CariId
    INNER JOIN [dbo].[frUrun] u ON u.Id = s.UrunId
    LEFT JOIN [dbo].[frBirim] b ON b.Id = u.BirimId
    LEFT JOIN [dbo].[frKdv] kd ON kd.Id = u.KdvId
    LEFT JOIN [dbo].[frKullanici] k ON k.Id = s.PlasiyerId
    LEFT JOIN [dbo].[frPlasiyerServis] sv ON sv.Id = s.ServisId
    WHERE s.SubeId = @SubeId AND s.Tarih BETWEEN @TarihBas AND @TarihBit
END
GO

-- DB.EkleSevkiyat: saves a shipment row (a new one when @Id is 0) and returns its Id. An unset
-- waybill or invoice series and number is stored empty, as the lists of uninvoiced shipments
-- (VT.ListSevkiyatForFatura, VT.ListSevkFaturaKes) look for them.
CREATE PROCEDURE [dbo].[iu_frSevkiyat]
    @Id int,
    @Tarih datetime,
    @CariId int,
    @PlasiyerId int,
    @ServisId int,
    @UrunId int,
    @KdvDurumu bit,
    @Fiyat decimal(18,3),
    @Miktar decimal(18,3),
    @Iade decimal(18,3),
    @Tahsilat decimal(18,2),
    @IrsaliyeSeri nvarchar(50),
    @IrsaliyeSira nvarchar(50),
    @FaturaSeri nvarchar(50),
    @FaturaSira nvarchar(50),
    @CekTahsilat decimal(18,2),
    @BankaTahsilat decimal(18,2),
    @SubeId int
AS
BEGIN
    SET NOCOUNT ON
    IF @Id > 0
        UPDATE [dbo].[frSevkiyat] SET Tarih = @Tarih, CariId = @CariId, PlasiyerId = @PlasiyerId, ServisId = @ServisId,
            UrunId = @UrunId, KdvDurumu = @KdvDurumu, Fiyat = @Fiyat, Miktar = @Miktar, Iade = @Iade, Tahsilat = @Tahsilat,
            IrsaliyeSeri = ISNULL(@IrsaliyeSeri, ''), IrsaliyeSira = ISNULL(@IrsaliyeSira, ''),
            FaturaSeri = ISNULL(@FaturaSeri, ''), FaturaSira = ISNULL(@FaturaSira, ''),
            CekTahsilat = @CekTahsilat, BankaTahsilat = @BankaTahsilat, SubeId = @SubeId
        WHERE Id = @Id
    ELSE
    BEGIN
        INSERT INTO [dbo].[frSevkiyat] (Tarih, CariId, PlasiyerId, ServisId, UrunId, KdvDurumu, Fiyat, Miktar, Iade, Tahsilat,
            IrsaliyeSeri, IrsaliyeSira, FaturaSeri, FaturaSira, CekTahsilat, BankaTahsilat, SubeId)
        VALUES (@Tarih, @CariId, @PlasiyerId, @ServisId, @UrunId, @KdvDurumu, @Fiyat, @Miktar, @Iade, @Tahsilat,
            ISNULL(@IrsaliyeSeri, ''), ISNULL(@IrsaliyeSira, ''), ISNULL(@FaturaSeri, ''), ISNULL(@FaturaSira, ''),
            @CekTahsilat, @BankaTahsilat, @SubeId)
        SET @Id = SCOPE_IDENTITY()
    END
    SELECT @Id
END
GO
