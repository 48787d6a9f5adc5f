-- Users, permissions and settings: rows that the code reads and never writes itself.

-- The permission types that users' YetkiTipi points at. VT.AktifKullanicilar joins frYetki on
-- Id = YetkiTipi and reads its YetkiTipi as the user's Yetki, so a user whose type has no row is left
-- out. The types the code names: 4 waiter (VT.ListGarson, VT.Garsonlar, the menu and hall lists),
-- 6 sales representative (VT.PlasiyerSiralar), 7 "aspirci" (VT.ListGarson with false).
SET IDENTITY_INSERT [dbo].[frYetki] ON
GO
INSERT INTO [dbo].[frYetki] ([Id], [YetkiTipi]) VALUES (4, N'Garson')
GO
INSERT INTO [dbo].[frYetki] ([Id], [YetkiTipi]) VALUES (6, N'Plasiyer')
GO
INSERT INTO [dbo].[frYetki] ([Id], [YetkiTipi]) VALUES (7, N'Aspirci')
GO
SET IDENTITY_INSERT [dbo].[frYetki] OFF
GO
