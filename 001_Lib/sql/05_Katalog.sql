-- The menu as the ordering screens show it: categories, subcategories and their products.

-- VT.KategDoldur: the active categories (the caller orders them by SiraNo and hides GarsonGormesin
-- ones from waiters).
CREATE PROCEDURE [dbo].[SP_KategDoldur]
AS
BEGIN
    SELECT * FROM frKategori WHERE Aktif = 1
END
GO

-- VT.AltKategDoldur: the active subcategories of a category (the web app passes new { kategId }).
CREATE PROCEDURE [dbo].[SP_AltKategDoldur]
    @kategId int
AS
BEGIN
    SELECT * FROM frAltKategori WHERE KategoriId = @kategId AND Aktif = 1 ORDER BY SiraNo
END
GO

-- VT.KategUrunDoldur: a category's products that are active and sold at the till (Pos), as the
-- same method's quick-menu branch selects them.
CREATE PROCEDURE [dbo].[SP_KategUrunDoldur]
    @KategId int
AS
BEGIN
    SELECT * FROM frUrun WHERE KategoriId = @KategId AND Aktif = 1 AND Pos = 1
END
GO

-- VT.AltKategUrunDoldur: the same for a subcategory.
CREATE PROCEDURE [dbo].[SP_AltKategUrunDoldur]
    @AltKategId int
AS
BEGIN
    SELECT * FROM frUrun WHERE AltKategoriId = @AltKategId AND Aktif = 1 AND Pos = 1
END
GO

-- VT.UrunBilgi: one product with its category and unit names.
CREATE PROCEDURE [dbo].[sp_UrunBilgi]
    @urunId int
AS
BEGIN
    SELECT u.*, k.Kategori, b.Birim FROM frUrun u
    LEFT JOIN frKategori k ON k.Id = u.KategoriId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    WHERE u.Id = @urunId
END
GO

-- DB.ListUrun: every product with its category and unit names, for the product list.
CREATE PROCEDURE [dbo].[SP_ListeleUrun]
AS
BEGIN
    SELECT u.*, k.Kategori, b.Birim FROM frUrun u
    LEFT JOIN frKategori k ON k.Id = u.KategoriId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    ORDER BY u.UrunAdi
END
GO

-- VT.ListUrun (and VT.UrunKodla through it): the products of one type (@UrunMenuTip is frUrun.Tipi,
-- as Bilgi.UrunYeniKod numbers codes per Tipi), @AktifPasif 1 active, 2 passive, else all.
CREATE PROCEDURE [dbo].[sp_ListUrun]
    @UrunMenuTip int,
    @AktifPasif int
AS
BEGIN
    SELECT u.*, k.Kategori, b.Birim FROM frUrun u
    LEFT JOIN frKategori k ON k.Id = u.KategoriId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    WHERE u.Tipi = @UrunMenuTip
      AND (@AktifPasif NOT IN (1, 2) OR (@AktifPasif = 1 AND u.Aktif = 1) OR (@AktifPasif = 2 AND ISNULL(u.Aktif, 0) = 0))
    ORDER BY u.Id
END
GO

-- VT.ListBarkodAll: one row per barcode of the products chosen as in sp_ListUrun, with category and
-- unit names; Stok is 0 and AramaMetni joins name and barcode, as VT.ListMobilBarkod fills them.
CREATE PROCEDURE [dbo].[sp_ListBarkodAll]
    @UMTip int,
    @APTip int
AS
BEGIN
    SELECT u.UrunAdi, ISNULL(b.Birim, '') AS Birim, ISNULL(k.Kategori, '') AS Kategori, 0 AS Stok,
           br.Barkod, u.TezgahFiyat, u.UrunAdi + ' ' + br.Barkod AS AramaMetni
    FROM frBarkod br
    INNER JOIN frUrun u ON u.Id = br.UrunId
    LEFT JOIN frKategori k ON k.Id = u.KategoriId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    WHERE u.Tipi = @UMTip
      AND (@APTip NOT IN (1, 2) OR (@APTip = 1 AND u.Aktif = 1) OR (@APTip = 2 AND ISNULL(u.Aktif, 0) = 0))
    ORDER BY u.UrunAdi, br.Id
END
GO

-- VT.UrunAra: active products not hidden from search (AramadaGizle) whose name holds @if00, or whose
-- code or one of whose barcodes is @if00.
CREATE PROCEDURE [dbo].[SP_UrunBul]
    @if00 nvarchar(250)
AS
BEGIN
    SELECT u.*, k.Kategori, b.Birim FROM frUrun u
    LEFT JOIN frKategori k ON k.Id = u.KategoriId
    LEFT JOIN frBirim b ON b.Id = u.BirimId
    WHERE u.Aktif = 1 AND ISNULL(u.AramadaGizle, 0) = 0
      AND (u.UrunAdi LIKE '%' + @if00 + '%' OR u.UrunKodu = @if00
           OR u.Id IN (SELECT UrunId FROM frBarkod WHERE Barkod = @if00))
    ORDER BY u.UrunAdi
END
GO
