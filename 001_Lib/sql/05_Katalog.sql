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
