-- The tests' own rows; {port} is the port the fixture serves on.
insert into zenravel_webconfig (qth8Name, qth8Domain, qth8tdomain, qth8DynamicForm, qth8Word, qth8s13)
values ('Test Sites', 'localhost', 'localhost:{port}', 'testform', 'spam', '0');

insert into zenravel_user_list (uid, zenravel_user_name, zenravel_Domain, zenravel_vip, zenravel_sort_2, zenravel_sort_3,
  qth8_name, qth8_about, qth8_web_index, qth8_tel, qth8_qq, qth8_email) values
  (1, 'tea', 'www.tea-shop.test', 1, 'Green tea,Teaware,Empty sort', 'Company news,Tea notes,Empty sort',
   'Tea Shop', 'We sell&nbsp;tea.<br />Since 1990.',
   'Home|/index.aspx,Products|/products.aspx,News|/news.aspx,About|/about.aspx,Contact|/contact.aspx,Feedback|/feedback.aspx,',
   '555-0100', '12345', 'shop@tea-shop.test');
insert into zenravel_user_list (uid, zenravel_user_name, zenravel_vip, qth8_name) values
  (2, 'closed', 0, 'Closed Shop'), (3, 'other', 1, 'Other Shop'), (4, 'post', 1, 'Post Shop');

-- Ten products of "tea" (odd: Green tea, even: Teaware; product 03 is hot), nine news, two items of "other" (21 is hot).
-- News 19 and the items have texts that htmlToText shortens from above the skins' limits to below them.
insert into zenravel_commodity (id, uid, title, content, sort, sort2, messsort, num, price, pic_path, ms_date) values
  (1, 1, 'Product 01', 'Text 01', 'Green tea', 0, 1, 1, 0, '', '2026-10-01 10:00:00'),
  (2, 1, 'Product 02', 'Text 02', 'Teaware', 0, 1, 2, 12, 'upload/p02.jpg', '2026-10-02 10:00:00'),
  (3, 1, 'Product 03', 'Text 03', 'Green tea', 1, 1, 3, 13, '', '2026-10-03 10:00:00'),
  (4, 1, 'Product 04', 'Text 04', 'Teaware', 0, 1, 4, 14, '', '2026-10-04 10:00:00'),
  (5, 1, 'Product 05', 'Text 05', 'Green tea', 0, 1, 5, 15, '', '2026-10-05 10:00:00'),
  (6, 1, 'Product 06', 'Text 06', 'Teaware', 0, 1, 6, 16, '', '2026-10-06 10:00:00'),
  (7, 1, 'Product 07', 'Text 07', 'Green tea', 0, 1, 7, 17, '', '2026-10-07 10:00:00'),
  (8, 1, 'Product 08', 'Text 08', 'Teaware', 0, 1, 8, 18, '', '2026-10-08 10:00:00'),
  (9, 1, 'Product 09', 'Text 09', 'Green tea', 0, 1, 9, 19, '', '2026-10-09 10:00:00'),
  (10, 1, 'Product 10', 'Text 10', 'Teaware', 0, 1, 10, 20, '', '2026-10-10 10:00:00'),
  (11, 1, 'News 11', 'Story 11', 'Company news', 0, 2, 11, 0, '', '2026-11-01 10:00:00'),
  (12, 1, 'News 12', 'Story 12', 'Tea notes', 0, 2, 12, 0, '', '2026-11-02 10:00:00'),
  (13, 1, 'News 13', 'Story 13', 'Company news', 0, 2, 13, 0, '', '2026-11-03 10:00:00'),
  (14, 1, 'News 14', 'Story 14', 'Tea notes', 0, 2, 14, 0, '', '2026-11-04 10:00:00'),
  (15, 1, 'News 15', 'Story 15', 'Company news', 0, 2, 15, 0, '', '2026-11-05 10:00:00'),
  (16, 1, 'News 16', 'Story 16', 'Tea notes', 0, 2, 16, 0, '', '2026-11-06 10:00:00'),
  (17, 1, 'News 17', 'Story 17', 'Company news', 0, 2, 17, 0, '', '2026-11-07 10:00:00'),
  (18, 1, 'News 18', 'Story 18', 'Tea notes', 0, 2, 18, 0, '', '2026-11-08 10:00:00'),
  (19, 1, 'Green&nbsp;&nbsp;tea&nbsp;&nbsp;harvest', 'Picked&nbsp;in&nbsp;spring&nbsp;on&nbsp;the&nbsp;hills', 'Company news', 0, 2, 19, 0, '', '2026-11-09 10:00:00'),
  (20, 3, 'Other&nbsp;&nbsp;&nbsp;item', 'A&nbsp;pot&nbsp;of&nbsp;red&nbsp;clay&nbsp;by&nbsp;hand', 'Misc', 0, 1, 20, 0, '', '2026-11-10 10:00:00'),
  (21, 3, 'Hot&nbsp;&nbsp;&nbsp;pot', '', 'Misc', 1, 1, 21, 0, '', '2026-11-11 10:00:00');

insert into zenravel_user_mess (uid, mess, ip, msdate) values
  (1, 'Welcome', '127.0.0.1', '2026-11-20 09:00:00'),
  (1, 'Thanks', '127.0.0.1', '2026-11-21 09:00:00');
