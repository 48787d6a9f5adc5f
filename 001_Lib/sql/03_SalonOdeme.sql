-- Halls and tables with the receipts open on them, payments and delivery receipts: the stored
-- procedures the library calls (VT.Salonlar, VT.Masalar, VT.DoluMasalar, VT.BekletPaketler,
-- VT.OdemeAl, VT.OdemeAlWithTarih, DB.EklePaketFis, DB.PaketFisDoldur). Parameters are named as the
-- callers pass them; result columns are those their models read.
--
-- A receipt (FisNo) is open on its table while what it comes to is more than what has been paid on
-- it: the lines that are neither cancelled nor complimentary, less its discounts (frFisIskonto
-- amounts), against the sum of its frOdeme rows.

-- The halls of one type in a branch (VT.Salonlar: tip 1, the table halls).
CREATE PROCEDURE [dbo].[SP_GetSalonlar]
    @Tip int,
    @SubeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT s.* FROM [dbo].[frSalon] s
    WHERE s.Tip = @Tip AND s.SubeId = @SubeId
    ORDER BY s.SiraNo, s.Id
END
GO

-- The active tables of a hall, each with the receipt open on it (FisNo 0 when none): its total
-- after discounts (FisTutar), what has been paid (Odenen) and how many timed lines it has
-- (SureliSayisi). A table with more than one open receipt gives a row for each (VT.Masalar removes
-- the extra ones). KuverYuzde is taken as the callers pass it; the cover line itself is written
-- onto the receipt by VT.KuverHesapla, so the total already holds it.
CREATE PROCEDURE [dbo].[sp_GetMasalarYeni]
    @SubeId int,
    @SalonId int,
    @KuverYuzde int
AS
BEGIN
    SET NOCOUNT ON
    SELECT m.*, s.Salon AS SalonAdi, ISNULL(k.Ad, '') AS AtananGarson,
        ISNULL(A.FisNo, 0) AS FisNo, ISNULL(A.FisTutar, 0) AS FisTutar,
        ISNULL(A.Odenen, 0) AS Odenen, ISNULL(A.SureliSayisi, 0) AS SureliSayisi
    FROM [dbo].[frMasa] m
    INNER JOIN [dbo].[frSalon] s ON s.Id = m.SalonId
    LEFT JOIN [dbo].[frKullanici] k ON k.Id = m.AtananGarsonId
    LEFT JOIN (
        SELECT F.MasaId, F.FisNo, F.Tutar - F.Iskonto AS FisTutar, F.Odenen, F.SureliSayisi FROM (
            SELECT f.MasaId, f.FisNo,
                SUM(CASE WHEN ISNULL(f.Iptal, 0) = 0 AND ISNULL(f.Ikram, 0) = 0 THEN f.SatisFiyat * f.Miktar ELSE 0 END) AS Tutar,
                ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.SubeId = @SubeId AND i.Tutar > 0), 0) AS Iskonto,
                ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @SubeId), 0) AS Odenen,
                SUM(CASE WHEN u.Sureli = 1 AND ISNULL(f.Iptal, 0) = 0 THEN 1 ELSE 0 END) AS SureliSayisi
            FROM [dbo].[frFis] f
            LEFT JOIN [dbo].[frUrun] u ON u.Id = f.UrunId
            WHERE f.SubeId = @SubeId
            GROUP BY f.MasaId, f.FisNo
        ) F
        WHERE F.Tutar - F.Iskonto > F.Odenen
    ) A ON A.MasaId = m.Id
    WHERE m.SalonId = @SalonId AND m.SubeId = @SubeId AND ISNULL(m.Aktif, 1) = 1
    ORDER BY m.Id, A.FisNo
END
GO

-- The tables of a hall that have more than one open receipt, a row for each receipt, oldest receipt
-- first (VT.Masalar keeps the first row of a table and deletes the receipts of the others).
CREATE PROCEDURE [dbo].[sp_GetMukerrerMasaKontrol]
    @SubeId int,
    @SalonId int,
    @KuverYuzde int
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.MasaId, f.FisNo INTO #acik
    FROM [dbo].[frFis] f
    INNER JOIN [dbo].[frMasa] m ON m.Id = f.MasaId
    WHERE f.SubeId = @SubeId AND m.SalonId = @SalonId AND m.SubeId = @SubeId
    GROUP BY f.MasaId, f.FisNo
    HAVING SUM(CASE WHEN ISNULL(f.Iptal, 0) = 0 AND ISNULL(f.Ikram, 0) = 0 THEN f.SatisFiyat * f.Miktar ELSE 0 END)
        - ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.SubeId = @SubeId AND i.Tutar > 0), 0)
        > ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @SubeId), 0)

    SELECT a.MasaId, m.Masa, a.FisNo
    FROM #acik a
    INNER JOIN [dbo].[frMasa] m ON m.Id = a.MasaId
    WHERE (SELECT COUNT(*) FROM #acik b WHERE b.MasaId = a.MasaId) > 1
    ORDER BY a.MasaId, a.FisNo
END
GO

-- The tables of the halls of one type (3: held receipts, 2: deliveries) in a branch that have an
-- open receipt, with it.
CREATE PROCEDURE [dbo].[SP_BekletPaketDoldur]
    @SalonTip int,
    @SubeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT m.*, s.Salon AS SalonAdi, A.FisNo, A.Tutar - A.Iskonto AS FisTutar, A.Odenen
    FROM [dbo].[frMasa] m
    INNER JOIN [dbo].[frSalon] s ON s.Id = m.SalonId
    INNER JOIN (
        SELECT f.MasaId, f.FisNo,
            SUM(CASE WHEN ISNULL(f.Iptal, 0) = 0 AND ISNULL(f.Ikram, 0) = 0 THEN f.SatisFiyat * f.Miktar ELSE 0 END) AS Tutar,
            ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.SubeId = @SubeId AND i.Tutar > 0), 0) AS Iskonto,
            ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @SubeId), 0) AS Odenen
        FROM [dbo].[frFis] f
        WHERE f.SubeId = @SubeId
        GROUP BY f.MasaId, f.FisNo
    ) A ON A.MasaId = m.Id
    WHERE s.Tip = @SalonTip AND s.SubeId = @SubeId AND A.Tutar - A.Iskonto > A.Odenen
    ORDER BY A.FisNo
END
GO

-- The delivery details of the receipts open on a table.
CREATE PROCEDURE [dbo].[SP_PaketFisDoldur]
    @MasaId int,
    @SubeId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT pf.* FROM [dbo].[frPaketFis] pf
    WHERE pf.SubeId = @SubeId AND pf.FisNo IN (
        SELECT f.FisNo FROM [dbo].[frFis] f
        WHERE f.MasaId = @MasaId AND f.SubeId = @SubeId
        GROUP BY f.FisNo
        HAVING SUM(CASE WHEN ISNULL(f.Iptal, 0) = 0 AND ISNULL(f.Ikram, 0) = 0 THEN f.SatisFiyat * f.Miktar ELSE 0 END)
            - ISNULL((SELECT SUM(i.Tutar) FROM [dbo].[frFisIskonto] i WHERE i.FisNo = f.FisNo AND i.SubeId = @SubeId AND i.Tutar > 0), 0)
            > ISNULL((SELECT SUM(o.Tutar) FROM [dbo].[frOdeme] o WHERE o.FisNo = f.FisNo AND o.SubeId = @SubeId), 0))
    ORDER BY pf.Id
END
GO

-- A new delivery record, not yet tied to a receipt (FisNo 0; DB.EklePaketFis sets it on a later
-- save of the record). Returns its Id.
CREATE PROCEDURE [dbo].[SP_EklePaketFis]
    @SiparisNot nvarchar(max),
    @CariId int,
    @OdemeTipiId int,
    @PaketciId int,
    @SubeId int,
    @GonderimSaatId int,
    @GonderimTarihi datetime,
    @GelAl bit,
    @Gonderildi bit
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO [dbo].[frPaketFis]
        ([FisNo], [SiparisNot], [CariId], [OdemeTipiId], [PaketciId], [SubeId], [Gon], [GonderimSaatId], [GonderimTarihi], [GelAl], [Gonderildi])
    VALUES
        (0, ISNULL(@SiparisNot, ''), @CariId, @OdemeTipiId, @PaketciId, @SubeId, 0, @GonderimSaatId, @GonderimTarihi, @GelAl, @Gonderildi)
    SELECT CAST(SCOPE_IDENTITY() AS int)
END
GO

-- A payment on a receipt, dated trh: odemeYeri is the payment type (0 cash, an account Id, 99 on
-- account), cariId the paying account, bolge the table region. Cash paid by an account is also
-- written as its collection in the cash box (frKasaHareket FisTipiId 2, KaynakId cariId): so its
-- statement (VT.CariHareket) and the day's cash, which counts only payments without an account,
-- see it. A cover count above 0 is written on the receipt's lines. Returns the payment's Id.
CREATE PROCEDURE [dbo].[SP_OdemeAlWithTarih]
    @tutar decimal(18,2),
    @fisNo int,
    @odemeYeri int,
    @kasiyerId int,
    @dovizTipi int,
    @kuver int,
    @subeId int,
    @trh datetime,
    @cariId int,
    @bolge int = 0
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO [dbo].[frOdeme]
        ([OdemeTipiId], [Tutar], [Tarih], [FisNo], [DovizTipiId], [SubeId], [Gon], [CariId], [BolgeNo])
    VALUES
        (@odemeYeri, @tutar, @trh, @fisNo, @dovizTipi, @subeId, 0, @cariId, @bolge)
    DECLARE @Id int
    SET @Id = SCOPE_IDENTITY()
    IF @cariId > 0 AND @odemeYeri = 0
        INSERT INTO [dbo].[frKasaHareket] ([Tarih], [KullaniciId], [Tutar], [Aciklama], [OdemeTipiId], [IsGiris], [FisTipiId], [KaynakId], [SubeId], [Gon])
        VALUES (@trh, @kasiyerId, @tutar, CAST(@fisNo AS nvarchar(20)) + N' nolu fiş', 0, 1, 2, @cariId, @subeId, 0)
    IF @kuver > 0
        UPDATE [dbo].[frFis] SET Kuver = @kuver WHERE FisNo = @fisNo AND SubeId = @subeId
    SELECT @Id
END
GO

-- The same, dated now.
CREATE PROCEDURE [dbo].[SP_OdemeAl]
    @tutar decimal(18,2),
    @fisNo int,
    @odemeYeri int,
    @kasiyerId int,
    @dovizTipi int,
    @kuver int,
    @subeId int,
    @cariId int,
    @bolge int
AS
BEGIN
    DECLARE @simdi datetime
    SET @simdi = GETDATE()
    EXEC [dbo].[SP_OdemeAlWithTarih] @tutar, @fisNo, @odemeYeri, @kasiyerId, @dovizTipi, @kuver, @subeId, @simdi, @cariId, @bolge
END
GO
