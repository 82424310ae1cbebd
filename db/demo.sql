-- Demo data for ./run.sh: the site settings and one member, "demo" (http://demo.localhost:8080/).
insert into zenravel_webconfig (qth8Name, qth8Title, qth8Domain, qth8tdomain, qth8Template, qth8DynamicForm, qth8s13)
values ('Member Sites', 'Member Sites', 'localhost', 'localhost:8080', 'default', 'demoform', '0');

insert into zenravel_user_list (uid, zenravel_user_name, zenravel_Domain, zenravel_vip, zenravel_sort_2, zenravel_sort_3,
  qth8_name, qth8_about, qth8_web_index, qth8_link, qth8_tel, qth8_qq, qth8_address_1, qth8_email, qth8_businesshours)
values (1, 'demo', 'www.demo-tea.test', 1, 'Green tea,Teaware', 'Company news,Tea notes',
  'Demo Tea House', 'Demo Tea House sells green tea and teaware from the hills of Hangzhou.<br />We ship every weekday.',
  'Home|/index.aspx,Products|/products.aspx,News|/news.aspx,About|/about.aspx,Contact|/contact.aspx,Feedback|/feedback.aspx,',
  'Tea Guide|http://tea-guide.localhost/,',
  '0571-8800 1234', '10001', '1 West Lake Road, Hangzhou', 'shop@demo-tea.test', 'Mon-Fri 9:00-18:00');

insert into zenravel_commodity (uid, title, content, sort, sort2, messsort, num, price, ms_date) values
  (1, 'Dragon Well green tea', 'Spring picked Longjing, 250 g tin.', 'Green tea', 1, 1, 1, 88.5, '2026-11-02 10:00:00'),
  (1, 'Biluochun green tea', 'Curly spring tea from Dongting, 100 g.', 'Green tea', 0, 1, 2, 66, '2026-11-05 10:00:00'),
  (1, 'Celadon tea cup', 'Hand made celadon cup, 80 ml.', 'Teaware', 0, 1, 3, 35, '2026-11-08 10:00:00'),
  (1, 'Clay teapot', 'Yixing clay teapot, 200 ml.', 'Teaware', 0, 1, 4, 0, '2026-11-10 10:00:00'),
  (1, 'Spring harvest begins', 'The first Longjing of the year is picked.', 'Company news', 0, 2, 5, 0, '2026-11-12 10:00:00'),
  (1, 'How to brew green tea', 'Use water at 80 degrees and a glass cup.', 'Tea notes', 0, 2, 6, 0, '2026-11-15 10:00:00'),
  (1, 'New shop opens', 'Our second shop opens on West Lake Road.', 'Company news', 0, 2, 7, 0, '2026-11-20 10:00:00');

insert into zenravel_user_mess (uid, mess, ip, msdate) values (1, 'Lovely&nbsp;tea,&nbsp;quick&nbsp;delivery.', '127.0.0.1', '2026-11-21 09:30:00');
